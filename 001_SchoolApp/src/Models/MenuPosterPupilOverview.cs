/*
 * Bindable summary holding a Date, preformatted date and price strings, and a list of
 * MenuPosterPupilTransaction items.
 */
using SchoolApp.Base.ViewModels;
using System;
using System.Collections.Generic;

namespace SchoolApp.Models
{
    public class MenuPosterPupilOverview : BaseEntityModel
    {
        /// <summary>
        /// Raw DateTime as an auto-property. DateString is stored separately and not derived from
        /// it, so changing Date leaves DateString unchanged.
        /// </summary>
        public DateTime Date { get; set; }

        private string _DateString;

        public string DateString
        {
            get { return _DateString; }
            set { SetField(ref _DateString, value); }
        }

        private string _PriceString;

        public string PriceString
        {
            get { return _PriceString; }
            set { SetField(ref _PriceString, value); }
        }

        /// <summary>
        /// Null until assigned; edits to the list bypass SetField.
        /// </summary>
        private List<MenuPosterPupilTransaction> _TransactionItems;

        public List<MenuPosterPupilTransaction> TransactionItems
        {
            get { return _TransactionItems; }
            set { SetField(ref _TransactionItems, value); }
        }

    }
}
