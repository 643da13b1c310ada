/*
 * Holds the data for one card and a small shared colour palette. Id, the text fields, Action and
 * ImageURL are written through the inherited SetField helper. The colours, icon sources,
 * TitleFormatted and AllImages are plain auto-properties that skip that helper. CardView and the
 * details views read these values once, when they build their visual tree.
 */
using System;
using System.Collections.Generic;
using SchoolApp.Base.ViewModels;

namespace SchoolApp.Base.Controls.CardView
{
    public class Card : BaseEntityModel
    {
        private int _Id;
        public int Id
        {
            get { return _Id; }
            set { SetField(ref _Id, value); }
        }

        /// <summary>
        /// Tints the left stripe, the action text and the action icon in CardView.
        /// </summary>
        public Color CardColor { get; set; }
        public Color StatusIconsColor { get; set; }

        public FileImageSource StatusMessageFileSource { get; set; }

        private string _StatusMessage;
        public string StatusMessage
        {
            get { return _StatusMessage; }
            set { SetField(ref _StatusMessage, value); }
        }

        private string _AdditionalStatusMessage;
        public string AdditionalStatusMessage
        {
            get { return _AdditionalStatusMessage; }
            set { SetField(ref _AdditionalStatusMessage, value); }
        }

        public FileImageSource ActionMessageFileSource { get; set; }

        private string _ActionMessage;
        public string ActionMessage
        {
            get { return _ActionMessage; }
            set { SetField(ref _ActionMessage, value); }
        }

        public FormattedString TitleFormatted { get; set; }

        private string _Title;
        public string Title
        {
            get { return _Title; }
            set { SetField(ref _Title, value); }
        }

        private string _TitleRight;
        public string TitleRight
        {
            get { return _TitleRight; }
            set { SetField(ref _TitleRight, value); }
        }

        private string _Description;
        public string Description
        {
            get { return _Description; }
            set { SetField(ref _Description, value); }
        }

        /// <summary>
        /// When null, CardView attaches no tap recognizer, so the card does not respond to taps.
        /// </summary>
        private Action _Action;
        public Action Action
        {
            get { return _Action; }
            set { SetField(ref _Action, value); }
        }

        /// <summary>
        /// A null or empty value gives CardView a zero-height image row; any other value is shown
        /// as an image filling the top row.
        /// </summary>
        private string _ImageURL;
        public string ImageURL
        {
            get { return _ImageURL; }
            set { SetField(ref _ImageURL, value); }
        }

        public List<string> AllImages { get; set; }

        public Card()
        {
        }
    }

    /// <summary>
    /// Inside Card, the name CardColor resolves to the Card's own Color property, so Card itself
    /// would have to qualify the class name to reach these palette values.
    /// </summary>
    public static class CardColor
    {
        public static Color CardBorderColor = Color.FromHex("E3E3E3");
        public static Color LightTextColor = Color.FromHex("383838");
        public static Color CardFooterBackgroundColor = Color.FromHex("F6F6F6");
    }
}
