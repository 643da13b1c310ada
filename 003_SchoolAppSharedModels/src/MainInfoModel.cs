/*
 * A caption, a card list type and the cards under them.
 */
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class MainInfoModel
    {
        public string Caption { get; set; }
        public CardListType CardListType { get; set; }
        public List<CardInfoModel> Cards { get; set; }
    }
}
