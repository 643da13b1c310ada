/*
 * Workshop data models: Workshop describes a workshop with its room, teachers and time strings,
 * WorkshopClass describes one session with start and end times, and the two small classes list
 * that session's teachers and pupils by ID and full name.
 */
using SchoolApp.Base.Helpers;
using SchoolApp.Base.ViewModels;
using System;
using System.Collections.Generic;

namespace SchoolApp.Models
{
    public class Workshop : BaseEntityModel
    {
        private int _Id;
        public int Id { get => _Id; set => SetField(ref _Id, value); }

        private string _Name;
        public string Name { get => _Name; set => SetField(ref _Name, value); }

        /// <summary>
        /// Workshop holds both the IDs and the resolved ClassRoom and Teachers objects; they are
        /// set independently and nothing here keeps them matched.
        /// </summary>
        private int? _ClassRoomId;
        public int? ClassRoomId { get => _ClassRoomId; set => SetField(ref _ClassRoomId, value); }

        private List<int> _TeacherIds;
        public List<int> TeacherIds { get => _TeacherIds; set => SetField(ref _TeacherIds, value); }

        private ClassRoom _ClassRoom;
        public ClassRoom ClassRoom { get => _ClassRoom; set => SetField(ref _ClassRoom, value); }

        private List<Teacher> _Teachers;
        public List<Teacher> Teachers { get => _Teachers; set => SetField(ref _Teachers, value); }

        private List<string> _Times;
        public List<string> Times { get => _Times; set => SetField(ref _Times, value); }
    }

    public class WorkshopClass : BaseEntityModel
    {
        /// <summary>
        /// WorkshopID, Teachers and Pupils are plain auto-properties that bypass SetField, unlike
        /// the other fields.
        /// </summary>
        public int WorkshopID { get; set; }

        private string _WorkshopName;
        public string WorkshopName { get => _WorkshopName; set => SetField(ref _WorkshopName, value); }

        private TimeSpan _StartTime;
        public TimeSpan StartTime { get => _StartTime; set => SetField(ref _StartTime, value); }
        
        /// <summary>
        /// Computed on each read from StartTime through DatetimeHelper.ToTimeString and has no
        /// field of its own; EndTimeString works the same way.
        /// </summary>
        public string StartTimeString => DatetimeHelper.ToTimeString(StartTime);

        private TimeSpan _EndTime;
        public TimeSpan EndTime { get => _EndTime; set => SetField(ref _EndTime, value); }

        public string EndTimeString => DatetimeHelper.ToTimeString(EndTime);

        public List<WorkshopClassTeacher> Teachers { get; set; }

        public List<WorkshopClassPupil> Pupils { get; set; }
    }
    public class WorkshopClassTeacher : BaseEntityModel
    {
        /// <summary>
        /// ID is a plain auto-property and only FullName goes through SetField; WorkshopClassPupil
        /// has the same shape.
        /// </summary>
        public int ID { get; set; }

        private string _FullName;
        public string FullName { get => _FullName; set => SetField(ref _FullName, value); }
    }

    public class WorkshopClassPupil : BaseEntityModel
    {
        public int ID { get; set; }

        private string _FullName;
        public string FullName { get => _FullName; set => SetField(ref _FullName, value); }
    }
}
