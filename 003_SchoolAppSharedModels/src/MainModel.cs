/*
 * Main screen data: cards made of text lines, notifications and an external login flag. Each card
 * has a list type, a header, lines of main and additional text, an ID and keyed extra data.
 */
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class MainModel
    {
        public List<MainCardModel> Models { get; set; }
        public List<MainNotificationInfoModel> Notifications { get; set; }

        public bool HasExternalLogin { get; set; }
    }

    public class MainCardModel
    {
        public CardListType CardListType { get; set; }
        public string Header { get; set; }
        public bool IsMainTextAuto { get; set; }
        public List<MainCardLineModel> Lines { get; set; }

        public int Id { get; set; }
        /// <summary>
        /// Same int-to-string shape as on CardInfoModel.
        /// </summary>
        public Dictionary<int, string> CustomData { get; set; }
    }

    public class MainCardLineModel
    {
        public string MainText { get; set; }
        public string AdditionalText { get; set; }
    }
}
