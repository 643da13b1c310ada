/*
 * Statistics for one pupil, nested as named months, each holding named groups whose amounts are
 * held as strings rather than numbers.
 */
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class MenuPupilStatisticsModel
    {
        public int PupilID { get; set; }
        public List<MenuPupilStatisticsMonthModel> Months { get; set; }
    }

    public class MenuPupilStatisticsMonthModel
    {
        public string Name { get; set; }
        public List<MenuPupilStatisticsGroupModel> Groups { get; set; }
    }

    public class MenuPupilStatisticsGroupModel
    {
        public string Name { get; set; }
        public string Amount { get; set; }
    }
}
