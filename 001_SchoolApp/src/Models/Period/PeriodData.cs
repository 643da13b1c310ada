/*
 * Holds the semester, month and week periods and finds one by kind and ID.
 */
namespace SchoolApp.Models.Period
{
    using SchoolApp.Shared.Models;
    using System.Collections.Generic;
    using System.Linq;

    public class PeriodData
    {
        public List<SchoolPeriodModel>? Semesters { get; set; }

        public List<SchoolPeriodModel>? Months { get; set; }

        public List<SchoolPeriodModel>? Weeks { get; set; }

        /// <summary>
        /// Picks the list matching the period kind and returns its first entry with that PeriodID;
        /// returns null when none matches or the kind is none of the three.
        /// </summary>
        public SchoolPeriodModel? GetSchoolPeriod(PeriodType type, int periodID)
        {
            SchoolPeriodModel? result = null;

            switch (type)
            {
                case PeriodType.Semester:
                    result = Semesters.FirstOrDefault(x => x.PeriodID == periodID);
                    break;
                case PeriodType.Month:
                    result = Months.FirstOrDefault(x => x.PeriodID == periodID);
                    break;
                case PeriodType.Week:
                    result = Weeks.FirstOrDefault(x => x.PeriodID == periodID);
                    break;
                default:
                    result = null;
                    break;
            }

            return result;
        }
    }

}
