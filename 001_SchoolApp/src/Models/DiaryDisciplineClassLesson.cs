/*
 * A single lesson of a class in the diary: timetable entry, date, name, index, optional start and
 * end times, and the pupils' marks for it. PupilMarkAny and EducationalPlanID are plain
 * auto-properties without notification, while the rest go through SetField.
 */
using System;
using System.Collections.Generic;

namespace SchoolApp.Models
{
    public class DiaryDisciplineClassLesson : Base.ViewModels.BaseEntityModel
    {
        public bool PupilMarkAny { get; set; }
        public int? EducationalPlanID { get; set; }

        private int _ClassTimetableID;
        public int ClassTimetableID
        {
            get { return _ClassTimetableID; }
            set { SetField(ref _ClassTimetableID, value); }
        }

        private DateTime? _Day;
        public DateTime? Day
        {
            get { return _Day; }
            set { SetField(ref _Day, value); }
        }

        /// <summary>
        /// The backing field is public, so code that writes _Name directly skips SetField and
        /// raises no notification; set Name instead.
        /// </summary>
        public string _Name;
        public string Name
        {
            get { return _Name; }
            set { SetField(ref _Name, value); }
        }

        private int _Index;
        public int Index
        {
            get { return _Index; }
            set { SetField(ref _Index, value); }
        }

        /// <summary>
        /// StartTime and EndTime are nullable, so a lesson may carry no times at all, and code
        /// reading them must handle null.
        /// </summary>
        private TimeSpan? _StartTime;
        public TimeSpan? StartTime
        {
            get { return _StartTime; }
            set { SetField(ref _StartTime, value); }
        }

        private TimeSpan? _EndTime;
        public TimeSpan? EndTime
        {
            get { return _EndTime; }
            set { SetField(ref _EndTime, value); }
        }

        /// <summary>
        /// Holds the marks recorded for this lesson, one DiaryLessonPupilMark per entry.
        /// </summary>
        private List<DiaryLessonPupilMark> _DiaryLessonPupilMarkList;
        public List<DiaryLessonPupilMark> DiaryLessonPupilMarkList
        {
            get { return _DiaryLessonPupilMarkList; }
            set { SetField(ref _DiaryLessonPupilMarkList, value); }
        }
    }
}
