/*
 * One entry of the list FindMessageHistory deserializes: the message text, its platform and app
 * ids, and InsertDT.
 */
using System;

namespace SOLNONEX.Firearm.Models.ViewModels
{
    public class MessageHistoryViewModel
    {
        public int Id { get; set; }

        public string MessageText { get; set; }

        public int PlatformId { get; set; }

        public int MobileAppId { get; set; }

        public DateTime InsertDT { get; set; }
    }
}
