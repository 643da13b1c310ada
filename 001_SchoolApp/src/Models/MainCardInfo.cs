/*
 * Holds the display data for one card: a MainCardModel plus a colour, an icon, a list type, a
 * header and two text blocks. Each text block has a main text, a line count and an additional
 * text. Every property except CardModel stores its value through the inherited SetField. No member
 * reads another, so the properties can be set in any order.
 */
using Microsoft.Maui.Graphics;
using SchoolApp.Base.ViewModels;
using SchoolApp.Shared.Models;

namespace SchoolApp.Models
{
    public class MainCardInfo : BaseEntityModel
    {
        /// <summary>
        /// This is a plain auto-property, so unlike the other members its assignment does not pass
        /// through SetField.
        /// </summary>
        public MainCardModel CardModel { get; set; }

        /// <summary>
        /// Цвет карточки
        /// </summary>
        private Color _CardColor;

        /// <summary>
        /// Color is a reference type, so the card colour can stay null until it is assigned.
        /// </summary>
        public Color CardColor
        {
            get { return _CardColor; }
            set { SetField(ref _CardColor, value); }
        }

        /// <summary>
        /// Иконка
        /// </summary>
        private string _Icon;

        public string Icon
        {
            get { return _Icon; }
            set { SetField(ref _Icon, value); }
        }

        /// <summary>
        /// Тип листа
        /// </summary>
        private CardListType _CardListType;

        public CardListType CardListType
        {
            get { return _CardListType; }
            set { SetField(ref _CardListType, value); }
        }

        /// <summary>
        /// Заголовок
        /// </summary>
        private string _Header;

        public string Header
        {
            get { return _Header; }
            set { SetField(ref _Header, value); }
        }

        /// <summary>
        /// Авто длина Текста 1
        /// </summary>
        private bool _IsMainTextAuto;

        /// <summary>
        /// Only stored here; nothing in this class relates the flag to MainText1 or MainText1Lines,
        /// so any link between them is up to the code that reads them.
        /// </summary>
        public bool IsMainTextAuto
        {
            get { return _IsMainTextAuto; }
            set { SetField(ref _IsMainTextAuto, value); }
        }

        /// <summary>
        /// Текст 1 (Main)
        /// </summary>
        private string _MainText1;

        public string MainText1
        {
            get { return _MainText1; }
            set { SetField(ref _MainText1, value); }
        }

        /// <summary>
        /// Количество строк в тексте 1
        /// </summary>
        private int _MainText1Lines;

        /// <summary>
        /// Plain int with no range check, so zero and negative line counts are stored as given.
        /// </summary>
        public int MainText1Lines
        {
            get { return _MainText1Lines; }
            set { SetField(ref _MainText1Lines, value); }
        }

        /// <summary>
        /// Доп. Текст 1
        /// </summary>
        private string _AdditionalText1;

        public string AdditionalText1
        {
            get { return _AdditionalText1; }
            set { SetField(ref _AdditionalText1, value); }
        }

        /// <summary>
        /// Текст 2 (Main)
        /// </summary>
        private string _MainText2;

        /// <summary>
        /// The second text block mirrors the first but has no auto-length flag of its own.
        /// </summary>
        public string MainText2
        {
            get { return _MainText2; }
            set { SetField(ref _MainText2, value); }
        }

        /// <summary>
        /// Количество строк в тексте 2
        /// </summary>
        private int _MainText2Lines;

        public int MainText2Lines
        {
            get { return _MainText2Lines; }
            set { SetField(ref _MainText2Lines, value); }
        }

        /// <summary>
        /// Доп. Текст 2
        /// </summary>
        private string _AdditionalText2;

        public string AdditionalText2
        {
            get { return _AdditionalText2; }
            set { SetField(ref _AdditionalText2, value); }
        }
    }
}
