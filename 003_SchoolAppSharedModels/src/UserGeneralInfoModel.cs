/*
 * Per-user summary: counts of unread news, messages, chat and class messages, polls not completed,
 * and payments and services not viewed, plus a required polls flag, timetable and menu periods,
 * licenses and an urgent message.
 */
using System;
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class UserGeneralInfoModel
    {
        public int NumberOfUnreadNews { get; set; }
        public int NumberOfUnreadMessages { get; set; }
        public int NumberOfUnreadChatMessages { get; set; }
        public int NumberOfUnreadClassMessages { get; set; }
        public int NumberOfNotCompletedPolls { get; set; }
        public int NumberOfNotViewedPupilPayments { get; set; }
        public int NumberOfNotViewedSchoolServices { get; set; }

        public bool HasRequiredPolls { get; set; }
        /// <summary>
        /// Each period is a tuple of two dates, read as Item1 and Item2.
        /// </summary>
        public Tuple<DateTime, DateTime> TimetablePeriod { get; set; }
        public Tuple<DateTime, DateTime> MenuPeriod { get; set; }
        public List<LicenseType> Licenses { get; set; }

        public string UrgentMessage { get; set; }
    }
}
