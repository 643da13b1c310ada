/*
 * Menu entries to save for one pupil, with the date as text and a flag to copy the orders to the
 * end of the month.
 */
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class MenuPupilEditSaveModel
    {
        public List<MenuEditModel> Models { get; set; }
        public string DateString { get; set; }
        public int PupilId { get; set; }
        public bool CopyOrdersToEndMonth { get; set; }
    }
}
