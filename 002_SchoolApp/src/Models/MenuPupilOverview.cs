/*
 * Gathers a list of MenuGroup entries for a day, with the date kept both as text and as a
 * DateTime.
 */
using System;
using System.Collections.Generic;

namespace SchoolApp.Models
{
    public class MenuPupilOverview : Base.ViewModels.BaseEntityModel
    {
        private string _DateString;
        public string DateString { get { return _DateString; } set { SetField(ref _DateString, value); } }
        /// <summary>
        /// Date is an auto-property that bypasses SetField, and nothing here keeps it in step with
        /// DateString.
        /// </summary>
        public DateTime Date { get; set; }

        private List<MenuGroup> _MenuGroupList;
        public List<MenuGroup> MenuGroupList { get { return _MenuGroupList; } set { SetField(ref _MenuGroupList, value); } }
    }
}
