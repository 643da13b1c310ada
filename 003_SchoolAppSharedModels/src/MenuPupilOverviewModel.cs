/*
 * A menu entry with a count and a menu period given as a pair of dates.
 */
using System;

namespace SchoolApp.Shared.Models
{
    public class MenuPupilOverviewModel
    {
        public int MenuGroupID { get; set; }
        public int MenuGroupTypeID { get; set; }
        public int MenuGroupTimeID { get; set; }

        public string Name { get; set; }
        public DateTime Date { get; set; }

        public int Count { get; set; }
        /// <summary>
        /// A tuple of two dates, read as Item1 and Item2.
        /// </summary>
        public Tuple<DateTime, DateTime> MenuPeriod { get; set; }
    }
}
