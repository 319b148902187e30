/*
 * Request body that FindMessageHistory posts to select messages by platform and app ids.
 */
namespace SOLNONEX.Firearm.Models.ViewModels
{
    public class FindMessageHistoryViewModel
    {
        public int PlatformId { get; set; }

        public int MobileAppId { get; set; }
    }
}
