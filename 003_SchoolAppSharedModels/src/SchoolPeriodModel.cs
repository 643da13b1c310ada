/*
 * A named period with an ID and start and end dates.
 */
using System;

namespace SchoolApp.Shared.Models
{
    public class SchoolPeriodModel
    {
        public int PeriodID { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Returns Name unchanged, so it is null if Name was never set.
        /// </summary>
        public string ToName() => Name;
    }
}
