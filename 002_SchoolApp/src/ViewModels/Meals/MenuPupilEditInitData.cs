/*
 * Holds a selected date and pupil ID as plain settable values, passed as init data to a page.
 */
using System;

namespace SchoolApp.ViewModels.Meals
{
    public class MenuPupilEditInitData
    {
        public DateTime SelectedDate { get; set; }

        public int SelectedPupilID { get; set; }
    }
}
