/*
 * Shapes workshop data for three views. The first is a workshop with its weekly times. The second
 * covers the slots in which a pupil picks workshops, and the saved picks. The third is a per-day
 * list of sessions with their teachers and pupils. Picks flow from WorkshopSelectData to
 * WorkshopSelectSaveData, and both are keyed by WorkshopTimeTableID.
 */
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class WorkshopModel
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int? ClassRoomID { get; set; }
        public List<int> Teachers { get; set; }
    }

    public class WorkshopListModel
    {
        public WorkshopModel WorkshopModel { get; set; }
        public List<WorkshopTimeModel> Times { get; set; }
    }
    
    public class WorkshopSelectData
    {
        /// <summary>
        /// IsEditable is one flag for the whole selection, not one per slot.
        /// </summary>
        public bool IsEditable { get; set; }
        public List<WorkshopSelectModel> WorkshopSelects { get; set; }
    }

    /// <summary>
    /// Nothing here keeps TakenPlaces at or below MaximumPlaces.
    /// </summary>
    public class WorkshopSelectWorkshopModel
    {
        public int WorkshopTimeTableID { get; set; }
        public string WorkshopName { get; set; }
        public bool IsSelected { get; set; }
        public int MaximumPlaces { get; set; }
        public int TakenPlaces { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// Sends back one selected flag per workshop time entry for a single pupil. WorkshopTimeTableID
    /// ties each entry to a WorkshopSelectWorkshopModel with the same ID.
    /// </summary>
    public class WorkshopSelectSaveData
    {
        public int PupilID { get; set; }
        public List<WorkshopSelectSaveModel> Models { get; set; }
    }

    public class WorkshopSelectSaveModel
    {
        public int WorkshopTimeTableID { get; set; }
        public bool IsSelected { get; set; }
    }
    
    public class WorkshopClassData
    {
        public List<WorkshopClassTimetableModel> Timetables { get; set; }
    }

    public class WorkshopClassTimetableModel
    {
        public System.DateTime Day { get; set; }
        public List<WorkshopClassModel> Workshops { get; set; }
    }
    
    /// <summary>
    /// Adds no members of its own, so it only gives the teacher list a type distinct from the pupil
    /// list.
    /// </summary>
    public class WorkshopClassTeacherModel : SimpleModel
    {

    }

    public class WorkshopClassPupilModel : SimpleModel
    {

    }

    /// <summary>
    /// One weekly slot of a workshop. DayOfWeek is the day's number as DatetimeHelper counts it.
    /// </summary>
    public class WorkshopTimeModel
    {
        /// <summary>
        /// Stored as an int, unlike WorkshopSelectModel.DayOfWeek, which uses System.DayOfWeek
        /// where Sunday is 0.
        /// </summary>
        public int DayOfWeek { get; set; }
        public System.TimeSpan StartTime { get; set; }
        public System.TimeSpan EndTime { get; set; }
    }

    /// <summary>
    /// One weekly slot with the workshops a pupil can choose in it.
    /// </summary>
    public class WorkshopSelectModel
    {
        public System.DayOfWeek DayOfWeek { get; set; }
        public System.TimeSpan StartTime { get; set; }
        public System.TimeSpan EndTime { get; set; }
        public List<WorkshopSelectWorkshopModel> Workshops { get; set; }
    }

    /// <summary>
    /// One session of a workshop on a day, with its teachers and pupils.
    /// </summary>
    public class WorkshopClassModel
    {
        public int WorkshopID { get; set; }
        public string WorkshopName { get; set; }
        public System.TimeSpan StartTime { get; set; }
        public System.TimeSpan EndTime { get; set; }
        public List<WorkshopClassTeacherModel> Teachers { get; set; }
        public List<WorkshopClassPupilModel> Pupils { get; set; }
    }
}
