namespace SOLNONEX.Firearm.Models.ViewModels
{
    /// <summary>
    /// Body for SendPushNotification; the server keeps it in the message history.
    /// </summary>
    public class SendPushNotificationViewModel
    {
        public string MessageText { get; set; }

        public int PlatformId { get; set; }

        public int MobileAppId { get; set; }
    }
}
