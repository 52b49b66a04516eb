using System;

namespace ElleVo.NetworkService.Chat.Models
{
    /// <summary>
    /// One chat line as sent between stations: who sent it, when, and the text.
    /// </summary>
    internal class ChatMessage
    {
        public string Sender { get; set; }

        public DateTime TimeStamp { get; set; }

        public string Message { get; set; }
    }
}
