/*
 * Carries news in two directions. NewsViewModel is the read shape: it holds images both as plain
 * strings and as file models, plus reaction, received and fixed flags. NewsSendModel is the
 * outgoing shape, aimed at one class ID. NewsSendResponseModel returns only the new item's ID.
 */
using System;
using System.Collections.Generic;
using SchoolApp.Shared.Helpers;

namespace SchoolApp.Shared.Models
{
    public class NewsViewModel
    {
        public int ID { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public DateTime CreatedDate { get; set; }
        public List<string> Images { get; set; }
        public List<FileStorageModel> ImageList { get; set; }
        public List<FileStorageModel> FileList { get; set; }
        public bool HasReaction { get; set; }
        public string UserID { get; set; }
        public bool IsReceived { get; set; }
        public bool IsFixed { get; set; }
    }

    public class NewsSendModel
    {
        public int ClassID { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public List<FileStorageModel> Files { get; set; }
        public List<FileStorageModel> Attachments { get; set; }
        /// <summary>
        /// The audience flags are nullable, so each can be left unset as well as true or false.
        /// </summary>
        public bool? IsForParents { get; set; }
        public bool? IsForPupils { get; set; }
        public bool? IsForTeachers { get; set; }
        public DateTime? RelevantDate { get; set; }
    }

    public class NewsSendResponseModel
    {
        public int ID { get; set; }
    }
}
