/*
 * One card: titles, description, a status message with its icon type, an action message, images as
 * strings and as stored files, and keyed extra data.
 */
using SchoolApp.Shared.Helpers;
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class CardInfoModel
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string TitleRight { get; set; }
        public string Description { get; set; }

        public string StatusMessage { get; set; }
        public CardStatusMessageIconType StatusMessageIconType { get; set; }
        public string ActionMessage { get; set; }

        public List<string> Images { get; set; }
        public List<FileStorageModel> ImageList { get; set; }

        /// <summary>
        /// Int keys with string values; the meaning of each key is set by the code that fills it.
        /// </summary>
        public Dictionary<int, string> CustomData { get; set; }
    }
}
