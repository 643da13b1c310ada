/*
 * Holds a school's semester, month and week periods in separate lists and looks a single period up
 * by type and id.
 */
using SchoolApp.Shared.Models;
using System.Collections.Generic;
using System.Linq;

namespace SchoolApp.ViewModels.PupilPoint
{
	public class PeriodData
	{
		public List<SchoolPeriodModel> Semesters { get; set; }

		public List<SchoolPeriodModel> Months { get; set; }

		public List<SchoolPeriodModel> Weeks { get; set; }


        /// <summary>
        /// Searches only the list for the given type and returns the first entry with a matching
        /// PeriodID, or null if none matches or the type is not one of the three; the chosen list
        /// must be set, since FirstOrDefault throws on a null source.
        /// </summary>
        public SchoolPeriodModel GetSchoolPeriod(PeriodType type, int periodID)
        {
            SchoolPeriodModel schoolPeriod = null;

            switch(type)
            {
                case PeriodType.Semester:
                    schoolPeriod = Semesters.FirstOrDefault(x => x.PeriodID == periodID);
                    break;
                case PeriodType.Month:
                    schoolPeriod = Months.FirstOrDefault(x => x.PeriodID == periodID);
                    break;
                case PeriodType.Week:
                    schoolPeriod = Weeks.FirstOrDefault(x => x.PeriodID == periodID);
                    break;
                default:
                    schoolPeriod = null;
                    break;
            }

            return schoolPeriod;
        }
    }
}
