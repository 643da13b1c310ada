/*
 * Carries the save callback and the pupil and report IDs that a pupil report screen reads.
 */
using System;

namespace SchoolApp.ViewModels.PupilReport
{
    public class PupilReportInitModel
    {
        public Action ActionSave { get; set; }
        public int PupilID { get; set; }
        public int? PupilReportID { get; set; }
    }
}
