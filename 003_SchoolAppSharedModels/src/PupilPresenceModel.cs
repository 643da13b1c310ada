/*
 * Holds attendance data: absence types, presence rows keyed by pupil ID and day, the pupils
 * themselves, holidays, per-day all-absent flags and a CanEdit flag. A presence row gives its
 * absence type as a plain int.
 */
using System;
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class PupilPresenceData
    {
        public List<SimpleModel> AbsenceTypes { get; set; }
        public List<PresenceModel> PupilPresenceList { get; set; }
        public List<PupilSimpleModel> PupilList { get; set; }
        public bool CanEdit { get; set; }
        public List<DateTime> Holidays { get; set; }
        public List<PupilPresenceDayModel> PupilPresenceDays { get; set; }
    }

    public class PresenceModel
    {
        public int PupilID { get; set; }
        public DateTime Day { get; set; }
        public string Comment { get; set; }
        public bool IsPresent { get; set; }
        public int AbsenceType { get; set; }
    }

    public class PupilPresenceDayModel
    {
        public DateTime Day { get; set; }
        public bool AreAllAbsent { get; set; }
    }
}
