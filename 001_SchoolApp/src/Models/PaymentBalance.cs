/*
 * One row of a payment balance list: a name, a balance, a description, an icon colour and a
 * delimiter flag, each written through SetField.
 */
using Microsoft.Maui.Graphics;
using SchoolApp.Base.ViewModels;

namespace SchoolApp.Models
{
    public class PaymentBalance : BaseEntityModel
	{
        private string _Name;
        public string Name
        {
            get => _Name;
            set => SetField(ref _Name, value);
        }

        /// <summary>
        /// Held as text, so any currency or number formatting is already applied by whoever sets
        /// it; nothing here parses or calculates it.
        /// </summary>
        private string _Balance;
        public string Balance
        {
            get => _Balance;
            set => SetField(ref _Balance, value);
        }

        private string _Description;
        public string Description
        {
            get => _Description;
            set => SetField(ref _Description, value);
        }

        private Color _IconColor;
        public Color IconColor
        {
            get => _IconColor;
            set => SetField(ref _IconColor, value);
        }
        private bool _ShowDelimiter;
        public bool ShowDelimiter
        {
            get => _ShowDelimiter;
            set => SetField(ref _ShowDelimiter, value);
        }
	}
}
