/*
 * Groups a list of Card items under a caption, a caption colour and a CardListType, all four
 * written through the inherited SetField.
 */
using SchoolApp.Base.Controls.CardView;
using SchoolApp.Base.ViewModels;
using SchoolApp.Base.Session;
using SchoolApp.Shared.Models;
using System.Collections.Generic;

namespace SchoolApp.Models
{
    public class CardList : BaseEntityModel
    {
        private string _Caption;
        public string Caption { get { return _Caption; } set { SetField(ref _Caption, value); } }

        private Color _CaptionColor;
        public Color CaptionColor { get { return _CaptionColor; } set { SetField(ref _CaptionColor, value); } }

        private CardListType _CardListType;
        public CardListType CardListType { get { return _CardListType; } set { SetField(ref _CardListType, value); } }

        /// <summary>
        /// Replacing Cards as a whole goes through SetField, but adding to or removing from the
        /// existing list does not touch the setter.
        /// </summary>
        private List<Card> _Cards;
        public List<Card> Cards { get { return _Cards; } set { SetField(ref _Cards, value); } }
    }
}
