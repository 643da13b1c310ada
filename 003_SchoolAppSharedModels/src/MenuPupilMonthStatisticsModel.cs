/*
 * Month statistics for a pupil: a list of selectable months, the selected month number, and
 * groups, each with a price and per-day prices.
 */
using System;
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class MenuPupilMonthStatisticsModel
    {
        public int PupilID { get; set; }
        public List<SimpleTimePeriodModel> Months { get; set; }
        public int SelectedMonth { get; set; }

        public List<MenuPupilMonthStatisticsGroupModel> Groups { get; set; }
    }

    public class MenuPupilMonthStatisticsGroupModel
    {
        public string Name { get; set; }
        /// <summary>
        /// Prices are held as text here, not numbers, so any arithmetic needs parsing first.
        /// </summary>
        public string Price { get; set; }
        public List<MenuPupilMonthStatisticsGroupDayModel> Days { get; set; }
    }

    public class MenuPupilMonthStatisticsGroupDayModel
    {
        public DateTime Date { get; set; }
        public string Price { get; set; }
    }
}
