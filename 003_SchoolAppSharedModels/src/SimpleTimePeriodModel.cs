using System;

namespace SchoolApp.Shared.Models
{
    /// <summary>
    /// Adds start and end dates to the ID and name pair.
    /// </summary>
    public class SimpleTimePeriodModel : SimpleModel
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }
}
