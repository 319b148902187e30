/*
 * Body that RegisterDeviceId posts, pairing a device id string with platform and app ids.
 */
namespace SOLNONEX.Firearm.Models.ViewModels
{
    public class RegisterDeviceViewModel
    {
        public string DeviceId { get; set; }

        public int PlatformId { get; set; }

        public int MobileAppId { get; set; }
    }
}
