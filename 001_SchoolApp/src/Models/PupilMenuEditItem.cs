/*
 * Bindable row for editing one pupil menu position. It wraps a MenuPupilEdit in MenuItem and adds
 * display text, price, photo, ingredients, duplicate options and layout sizes. Selection flows
 * through IsSelected, whose setter calls the OnItemSelected callback, and MenuTextTapCommand
 * toggles it. Amount is copied into MenuItem.Amount when it has a value, so MenuItem must be
 * assigned before a non-null Amount is set.
 */
using SchoolApp.Base.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace SchoolApp.Models
{
    public class PupilMenuEditItem : BaseEntityModel
    {
        public MenuPupilEdit MenuItem { get; set; }

        private string _Header;

        public string Header
        {
            get { return _Header; }
            set { SetField(ref _Header, value); }
        }
        private bool _IsSelected;

        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                // The callback runs after SetField on every assignment, even when the value is
                // unchanged. It is skipped only when OnItemSelected is null.
                SetField(ref _IsSelected, value);
                OnItemSelected?.Invoke(this);
            }
        }

        private bool _IsEditable;

        public bool IsEditable
        {
            get { return _IsEditable; }
            set { SetField(ref _IsEditable, value); }
        }

        private string _Name;

        public string Name
        {
            get { return _Name; }
            set { SetField(ref _Name, value); }
        }

        private string _MenuTextString;

        public string MenuTextString
        {
            get { return _MenuTextString; }
            set { SetField(ref _MenuTextString, value); }
        }

        private int? _Amount;

        public int? Amount
        {
            get { return _Amount; }
            set
            {
                // Null is stored here but leaves MenuItem.Amount at its previous value. For
                // example, setting 3 and then null keeps 3 in MenuItem.
                SetField(ref _Amount, value);
                if (value != null)
                    MenuItem.Amount = (int)value;

            }
        }

        /// Отменяем всегда можно, редактируем до окончания обработки заказа
        private bool _IsCancellableNotEditable;

        public bool IsCancellableNotEditable
        {
            get { return _IsCancellableNotEditable; }
            set { SetField(ref _IsCancellableNotEditable, value); }
        }

        private string _InfoTextString;
        public string InfoTextString
        {
            get { return _InfoTextString; }
            set { SetField(ref _InfoTextString, value); }
        }

        private Microsoft.Maui.Controls.FormattedString _Ingredients;
        public Microsoft.Maui.Controls.FormattedString Ingredients
        {
            get { return _Ingredients; }
            set { SetField(ref _Ingredients, value); }
        }

        private string _Price;

        public string Price
        {
            get { return _Price; }
            set { SetField(ref _Price, value); }
        }

        private string _PhotoUrl;

        public string PhotoUrl
        {
            get { return _PhotoUrl; }
            set { SetField(ref _PhotoUrl, value); }
        }

        private bool _AllowDuplicate;

        public bool AllowDuplicate
        {
            get { return _AllowDuplicate; }
            set { SetField(ref _AllowDuplicate, value); }
        }

        private bool _ShowDuplicate;

        public bool ShowDuplicate
        {
            get { return _ShowDuplicate; }
            set { SetField(ref _ShowDuplicate, value); }
        }

        /// <summary>
        /// Each read builds a new Command. Running it flips IsSelected, which in turn invokes
        /// OnItemSelected.
        /// </summary>
        public ICommand MenuTextTapCommand => new Command(() =>
        {
            IsSelected = !_IsSelected;
        });

        /// <summary>
        /// Public field, not a property. It must be assigned before IsSelected changes, or the
        /// selection is not reported.
        /// </summary>
        public Action<PupilMenuEditItem> OnItemSelected;

        // Additional

        public List<int> DuplicateList { get; set; }

        /// <summary>
        /// This and the photo sizes are plain auto-properties that stay zero until set.
        /// </summary>
        public double DuplicateListWidthRequest { get; set; }

        public double PhotoHeightRequest { get; set; }
        public double PhotoWidthRequest { get; set; }
    }
}
