/*
 * Bindable summary holding a Date, preformatted date and price strings, and the list of MenuGroup
 * entries.
 */
using SchoolApp.Base.ViewModels;
using System;
using System.Collections.Generic;

namespace SchoolApp.Models
{
    public class MenuPupilOverview : BaseEntityModel
    {
        /// <summary>
        /// Plain auto-property not tied to DateString, so updating one leaves the other as it was.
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
        private List<MenuGroup> _MenuGroupList;

        public List<MenuGroup> MenuGroupList
        {
            get { return _MenuGroupList; }
            set { SetField(ref _MenuGroupList, value); }
        }

    }
}
