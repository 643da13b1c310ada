/*
 * One timetable slot: the time of day a lesson starts and ends, its weekday number, and the date
 * range it is valid for. It also names the class, an optional classroom, the discipline and the
 * teachers. Related entities are held both as IDs and as objects (ClassRoom, Discipline,
 * Teachers), and setting one never updates the other. Every property raises change notification
 * through SetField.
 */
using System;
using System.Collections.Generic;
using SchoolApp.Shared.Models;

namespace SchoolApp.Models
{
    public class LessonTimetable : Base.ViewModels.BaseEntityModel
    {
        private int _Id;
        public int Id
        {
            get { return _Id; }
            set { SetField(ref _Id, value); }
        }

        /// <summary>
        /// StartTime and EndTime are times of day; nothing here checks that EndTime comes after
        /// StartTime.
        /// </summary>
        private TimeSpan _StartTime;
        public TimeSpan StartTime
        {
            get { return _StartTime; }
            set { SetField(ref _StartTime, value); }
        }

        private TimeSpan _EndTime;
        public TimeSpan EndTime
        {
            get { return _EndTime; }
            set { SetField(ref _EndTime, value); }
        }

        /// <summary>
        /// An int rather than System.DayOfWeek. Inside this class the name DayOfWeek refers to this
        /// property, so the enum would have to be qualified as System.DayOfWeek.
        /// </summary>
        private int _DayOfWeek;
        public int DayOfWeek
        {
            get { return _DayOfWeek; }
            set { SetField(ref _DayOfWeek, value); }
        }

        /// <summary>
        /// StartPeriod and EndPeriod bound the dates the slot applies to, and no ordering between
        /// them is enforced here.
        /// </summary>
        private DateTime _StartPeriod;
        public DateTime StartPeriod
        {
            get { return _StartPeriod; }
            set { SetField(ref _StartPeriod, value); }
        }

        private DateTime _EndPeriod;
        public DateTime EndPeriod
        {
            get { return _EndPeriod; }
            set { SetField(ref _EndPeriod, value); }
        }

        private int _ClassId;
        public int ClassId
        {
            get { return _ClassId; }
            set { SetField(ref _ClassId, value); }
        }

        /// <summary>
        /// Nullable, so a slot may have no classroom assigned.
        /// </summary>
        private int? _ClassRoomId;
        public int? ClassRoomId
        {
            get { return _ClassRoomId; }
            set { SetField(ref _ClassRoomId, value); }
        }

        private int _DisciplineId;
        public int DisciplineId
        {
            get { return _DisciplineId; }
            set { SetField(ref _DisciplineId, value); }
        }

        /// <summary>
        /// A list, so one slot can have several teachers.
        /// </summary>
        private List<int> _TeacherIds;
        public List<int> TeacherIds
        {
            get { return _TeacherIds; }
            set { SetField(ref _TeacherIds, value); }
        }

        private ClassRoom _ClassRoom;
        public ClassRoom ClassRoom
        {
            get { return _ClassRoom; }
            set { SetField(ref _ClassRoom, value); }
        }

        private Discipline _Discipline;
        public Discipline Discipline
        {
            get { return _Discipline; }
            set { SetField(ref _Discipline, value); }
        }

        private List<Teacher> _Teachers;
        public List<Teacher> Teachers
        {
            get { return _Teachers; }
            set { SetField(ref _Teachers, value); }
        }
    }
}
