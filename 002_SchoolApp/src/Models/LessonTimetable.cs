/*
 * Holds a lesson slot for a class: start and end times on a day of the week, the date period it
 * spans, a discipline, an optional classroom and its teachers. Its layout matches
 * ActivityTimetable, with a discipline in place of an activity type and teachers kept both as ids
 * and as Teacher objects.
 */
using SchoolApp.Base.ViewModels;
using SchoolApp.Base.ViewModels.Menu.ViewManager;
using SchoolApp.Base.ViewModels.Menu.ViewManager.Modes;
using SchoolApp.Base.Controls.SearchbarView;
using SchoolApp.Base.Rest.GenericOfJsonResult;
using SchoolApp.Shared.Models;
using System;
using System.Collections.Generic;

namespace SchoolApp.Models
{
    public class LessonTimetable : BaseEntityModel
    {
        private int _Id;
        public int Id { get { return _Id; } set { SetField(ref _Id, value); } }


        /// <summary>
        /// The time and period pairs use the same start/end validation types and labels as
        /// ActivityTimetable; this class never compares a start with its end.
        /// </summary>
        private TimeSpan _StartTime;
        [Validation(Base.ViewModels.ValidationType.TimePeriodStart, "Час")]
        public TimeSpan StartTime { get { return _StartTime; } set { SetField(ref _StartTime, value); } }

        private TimeSpan _EndTime;
        [Validation(Base.ViewModels.ValidationType.TimePeriodEnd, "Час")]
        public TimeSpan EndTime { get { return _EndTime; } set { SetField(ref _EndTime, value); } }

        /// <summary>
        /// DayOfWeek is an int with no range check, so any value is stored as given.
        /// </summary>
        private int _DayOfWeek;
        public int DayOfWeek { get { return _DayOfWeek; } set { SetField(ref _DayOfWeek, value); } }

        private DateTime _StartPeriod;
        [Validation(Base.ViewModels.ValidationType.DatePeriodStart, "Період")]
        public DateTime StartPeriod { get { return _StartPeriod; } set { SetField(ref _StartPeriod, value); } }

        private DateTime _EndPeriod;
        [Validation(Base.ViewModels.ValidationType.DatePeriodEnd, "Період")]
        public DateTime EndPeriod { get { return _EndPeriod; } set { SetField(ref _EndPeriod, value); } }

        private int _ClassId;
        [Validation(Base.ViewModels.ValidationType.NotEmptyEntity, "Клас")]
        public int ClassId { get { return _ClassId; } set { SetField(ref _ClassId, value); } }

        private int? _ClassRoomId;
       public int? ClassRoomId { get { return _ClassRoomId; } set { SetField(ref _ClassRoomId, value); } }

        /// <summary>
        /// DisciplineId carries no check; the NotEmptyEntity rule sits on the Discipline object,
        /// and setting either leaves the other unchanged.
        /// </summary>
        private int _DisciplineId;
        public int DisciplineId { get { return _DisciplineId; } set { SetField(ref _DisciplineId, value); } }

        /// <summary>
        /// TeacherIds and Teachers are independent lists: neither is validated, and the class does
        /// not keep them in step.
        /// </summary>
        private List<int> _TeacherIds;
        public List<int> TeacherIds { get { return _TeacherIds; } set { SetField(ref _TeacherIds, value); } }

        private ClassRoom _ClassRoom;
        public ClassRoom ClassRoom { get { return _ClassRoom; } set { SetField(ref _ClassRoom, value); } }

        private Discipline _Discipline;
        [Validation(Base.ViewModels.ValidationType.NotEmptyEntity, "Дисципліна")]
        public Discipline Discipline { get { return _Discipline; } set { SetField(ref _Discipline, value); } }

        private List<Teacher> _Teachers;
        public List<Teacher> Teachers { get { return _Teachers; } set { SetField(ref _Teachers, value); } }

    }
}
