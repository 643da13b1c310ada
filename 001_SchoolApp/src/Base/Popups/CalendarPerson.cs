using System.Collections.Generic;

namespace SchoolApp.Base.Popups
{
    /// <summary>
    /// A person a meeting can be booked with, as the meeting popup lists it.
    /// </summary>
    public class CalendarPerson
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public List<CalendarPersonConfiguration> Configurations { get; set; }
    }

    /// <summary>
    /// One meeting configuration of a person (its id, name and period).
    /// </summary>
    public class CalendarPersonConfiguration
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Period { get; set; }
    }
}
