/*
 * Describes pupils at several levels of detail and groups them by class. PupilModel is the full
 * record, with parent IDs, a photo, custom name and value pairs, and documents. PupilSimpleModel,
 * PupilListModel and PupilListUserModel are lighter rows. Each class wrapper pairs a class ID and
 * name with a list of one row type. The workshop types list pupils for one workshop timetable ID,
 * each with an availability flag and the name of another workshop.
 */
using System;
using System.Collections.Generic;
using SchoolApp.Shared.Helpers;

namespace SchoolApp.Shared.Models
{
    public class PupilModel
    {
        public int ID { get; set; }
        public string PersonCode { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FullName { get; set; }
        public DateTime? Birthday { get; set; }
        /// <summary>
        /// ClassID is nullable here but a plain int in the lighter rows. A full record can
        /// therefore lack a class, while those rows default to 0.
        /// </summary>
        public int? ClassID { get; set; }
        public List<int> Parents { get; set; }
        public bool RequirePayment { get; set; }
        public FileStorageModel Photo { get; set; }
        /// <summary>
        /// CustomData holds free name and value strings, and nothing here prevents two entries with
        /// the same Name.
        /// </summary>
        public List<PupilCustomDataModel> CustomData { get; set; }
        public List<FileStorageModel> Documents { get; set; }
    }

    public class PupilCustomDataModel
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class PupilSimpleModel
    {
        public int ID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FullName { get; set; }
        public int ClassID { get; set; }
    }

    public class ClassPupilModel
    {
        public int ClassID { get; set; }
        public string Name { get; set; }
        public List<PupilModel> PupilList { get; set; }
    }

    public class ClassPupilListModel
    {
        public int ClassID { get; set; }
        public string Name { get; set; }
        public List<PupilListModel> PupilList { get; set; }
    }

    public class PupilListModel
    {
        public int ID { get; set; }
        public string FullName { get; set; }
        public int ClassID { get; set; }
        public bool RequirePayment { get; set; }
    }

    public class ClassPupilListUserModel
    {
        public int ClassID { get; set; }
        public string Name { get; set; }
        public List<PupilListUserModel> PupilList { get; set; }
    }
    public class PupilListUserModel
    {
        public int ID { get; set; }
        public string FullName { get; set; }
        public int ClassID { get; set; }
        public string UserID { get; set; }
    }

    public class WorkshopAvailablePupilModel
    {
        public int WorkshopTimetableID { get; set; }
        public List<WorkshopPupilModel> Pupils { get; set; }
    }

    public class WorkshopPupilModel
    {
        public int PupilID { get; set; }
        public string FullName { get; set; }
        public string ClassName { get; set; }
        public bool IsAvailable { get; set; }
        public string AnotherWorkshopName { get; set; }
    }
}
