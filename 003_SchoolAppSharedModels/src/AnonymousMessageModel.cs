/*
 * Data shapes for anonymous messages: the message with its title, text, files and optional answer;
 * the result of sending one; and a lookup by code with its result.
 */
using SchoolApp.Shared.Helpers;
using System;
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class AnonymousMessageModel
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string Answer { get; set; }
        public List<FileStorageModel> Files { get; set; }
        /// <summary>
        /// Nullable, so it stays null unless set; nothing in this class ties it to Answer.
        /// </summary>
        public DateTime? AnswerTime { get; set; }
    }

    public class SendAnonymousMessageResultModel
    {
        public string Code { get; set; }
        public bool IsOkIPAddress { get; set; }
    }

    public class TrackAnonymousMessageModel
    {
        public string Code { get; set; }
    }

    public class TrackAnonymousMessageResultModel
    {
        public AnonymousMessageModel AnonymousMessage { get; set; }
        public bool IsCodeValid { get; set; }
    }
}
