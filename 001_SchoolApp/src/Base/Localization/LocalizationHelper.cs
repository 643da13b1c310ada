/*
 * Chooses the wording shown for workshops, classes, pupils and teachers from four settable name
 * IDs. Each property reads its ID again on every get, so setting an ID changes every later lookup
 * without a refresh call; text that was already read is not updated by this class. Workshop and
 * class terms have two variants, and pupil and teacher terms have three. Any ID value that no test
 * matches falls through to the last option in its chain.
 */
using SchoolApp.Resx;

namespace SchoolApp.Base.Localization
{
    public static class LocalizationHelper
    {
        /// <summary>
        /// Set this before reading workshop terms: 1 picks studio wording, and any other value,
        /// including the default 0, picks club wording.
        /// </summary>
        public static int WorkshopNameID { get; set; }
        /// <summary>
        /// 1 picks group wording; every other value picks class wording.
        /// </summary>
        public static int ClassNameID { get; set; }
        /// <summary>
        /// 1 picks child wording, 2 picks student wording, and anything else, such as 0 or 3, picks
        /// pupil wording.
        /// </summary>
        public static int PupilNameID { get; set; }
        /// <summary>
        /// 1 picks educator wording, 2 picks lecturer wording, and other values pick teacher
        /// wording.
        /// </summary>
        public static int TeacherNameID { get; set; }

        #region Workshop

        public static string SelectWorkshops => WorkshopNameID == 1 ? ResourceStrings.SelectStudios : ResourceStrings.SelectClubs;

        public static string Workshops => WorkshopNameID == 1 ? ResourceStrings.Studios : ResourceStrings.Clubs;

        public static string Workshop => WorkshopNameID == 1 ? ResourceStrings.Studio : ResourceStrings.Club;

        public static string SelectedWorkshops => WorkshopNameID == 1 ? ResourceStrings.SelectedStudios : ResourceStrings.SelectedClubs;

        public static string AllWorkshops => WorkshopNameID == 1 ? ResourceStrings.AllStudios : ResourceStrings.AllClubs;

        public static string NoWorkshopsOnDay => WorkshopNameID == 1 ? ResourceStrings.NoStudiosOnDay : ResourceStrings.NoClubsOnDay;

        public static string AddToWorkshop => WorkshopNameID == 1 ? ResourceStrings.AddToStudio : ResourceStrings.AddToClub;

        /// <summary>
        /// When WorkshopNameID is not 1, this returns the WorkshopDetails resource rather than a
        /// club-named key.
        /// </summary>
        public static string WorkshopDetails => WorkshopNameID == 1 ? ResourceStrings.StudioDetails : ResourceStrings.WorkshopDetails;

        #endregion

        #region Class

        public static string Classes => ClassNameID == 1 ? ResourceStrings.Groups : ResourceStrings.Classes;

        public static string Class => ClassNameID == 1 ? ResourceStrings.Group : ResourceStrings.Class;

        public static string ClassWall => ClassNameID == 1 ? ResourceStrings.GroupWall : ResourceStrings.ClassWall;

        public static string AllClass => ClassNameID == 1 ? ResourceStrings.AllGroup : ResourceStrings.AllClass;

        public static string NoClasses => ClassNameID == 1 ? ResourceStrings.No_Groups : ResourceStrings.No_Classes;

        #endregion

        #region Pupils

        /// <summary>
        /// Example: PupilNameID 2 fails the first test and passes the nested one, which gives
        /// ResourceStrings.Students.
        /// </summary>
        public static string Pupils => PupilNameID == 1 ? ResourceStrings.Children : (PupilNameID == 2 ? ResourceStrings.Students : ResourceStrings.Pupils);

        public static string Pupil => PupilNameID == 1 ? ResourceStrings.Child : (PupilNameID == 2 ? ResourceStrings.Student : ResourceStrings.Pupil);

        public static string PupilProfile => PupilNameID == 1 ? ResourceStrings.ChildProfile : (PupilNameID == 2 ? ResourceStrings.StudentProfile : ResourceStrings.PupilProfile);

        public static string NoPupils => PupilNameID == 1 ? ResourceStrings.NoChildren : (PupilNameID == 2 ? ResourceStrings.NoStudents : ResourceStrings.NoPupils);

        public static string ToPupils => PupilNameID == 1 ? ResourceStrings.ToChildren : (PupilNameID == 2 ? ResourceStrings.ToStudents : ResourceStrings.ToPupils);

        #endregion

        #region Teachers

        /// <summary>
        /// Follows the same nested check as the pupil terms, so TeacherNameID 5 falls through both
        /// tests and gives ResourceStrings.Teachers.
        /// </summary>
        public static string Teachers => TeacherNameID == 1 ? ResourceStrings.Educators : (TeacherNameID == 2 ? ResourceStrings.Lecturers : ResourceStrings.Teachers);

        public static string Teacher => TeacherNameID == 1 ? ResourceStrings.Educator : (TeacherNameID == 2 ? ResourceStrings.Lecturer : ResourceStrings.Teacher);

        public static string TeacherProfile => TeacherNameID == 1 ? ResourceStrings.EducatorProfile : (TeacherNameID == 2 ? ResourceStrings.LecturerProfile : ResourceStrings.TeacherProfile);

        public static string NoTeachers => TeacherNameID == 1 ? ResourceStrings.No_Educators : (TeacherNameID == 2 ? ResourceStrings.NoLecturers : ResourceStrings.No_Teachers);

        public static string ToTeachers => TeacherNameID == 1 ? ResourceStrings.ToEducators : (TeacherNameID == 2 ? ResourceStrings.ToLecturers : ResourceStrings.ToTeachers);

        #endregion
    }
}
