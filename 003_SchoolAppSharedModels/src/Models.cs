/*
 * Plain data classes carried by a school app: pupil presence, marks per discipline and period,
 * reports, evaluations, timesheets, certificates, school books, paid services, sign-in, teachers
 * and timetable lessons. The container classes whose names end in Data bundle lists of item models
 * with lookup lists such as SchoolPeriodList or MarkTypes, and edit shapes pair one item with the
 * option lists sent beside it. Nearly every list property starts as null; only
 * PupilPresenceViewData creates its lists up front. Behaviour lives in just three places: that
 * class's constructor, ClassCharacteristicsData.GetClassCharacteristics, which turns
 * characteristic ids into names, and TimetableHomeworkModel.HasAnswer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SchoolApp.Shared.Helpers;

namespace SchoolApp.Shared.Models
{
    #region Presence

    /// <summary>
    /// Save payload for presence, where PupilPresenceList holds the entries and the other members
    /// are flags sent with them. Nothing here creates the list, so on a new instance it is null and
    /// must be assigned before entries are added.
    /// </summary>
    public class PupilPresenceSaveData
    {
        public List<PresenceModel> PupilPresenceList { get; set; }

        /// <summary>
        /// Date carries the Obsolete attribute, so it still compiles and serializes like any other
        /// property, but each use in code is flagged as a warning. DateString is a separate string,
        /// and this class does no conversion between the two.
        /// </summary>
        [Obsolete("06/09/2019")]
        public DateTime Date { get; set; }

        public string DateString { get; set; }

        public PresenceRewriteType RewriteType { get; set; }

        public bool AreAllAbsent { get; set; }

        public bool IncludeHiddenRooms { get; set; }
    }

    public class PupilPresenceViewData
    {
        /// <summary>
        /// The constructor fills both lists with empty instances, so a fresh object can be
        /// enumerated or added to without null checks. The setters are public, though, so code that
        /// assigns a list later can still leave either property null.
        /// </summary>
        public PupilPresenceViewData()
        {
            PupilPresenceList = new List<PresenceViewModel>();
            SchoolPeriodList = new List<SchoolPeriodModel>();
        }

        public List<PresenceViewModel> PupilPresenceList { get; set; }

        public List<SchoolPeriodModel> SchoolPeriodList { get; set; }
    }

    /// <summary>
    /// IsPresent, AbsenceType and AbsenceTypeName are independent fields, and nothing in this class
    /// keeps them consistent. AttendanceTimes is null on a new instance, unlike the lists of the
    /// PupilPresenceViewData that holds these items.
    /// </summary>
    public class PresenceViewModel
    {
        public DateTime Day { get; set; }

        public string Comment { get; set; }

        public bool IsPresent { get; set; }

        public int AbsenceType { get; set; }

        public string AbsenceTypeName { get; set; }

        public bool IsOnline { get; set; }

        public List<string> AttendanceTimes { get; set; }
    }

    #endregion

    #region Progress

    /// <summary>
    /// The two Diary lists hold the progress rows, while MarkTypes and SchoolPeriodList are lookup
    /// lists sent beside them. All four lists are null until assigned.
    /// </summary>
    public class PupilProgressData
    {
        public List<MarkTypeModel> MarkTypes { get; set; }

        public List<SchoolPeriodModel> SchoolPeriodList { get; set; }

        public List<DiaryPupilDisciplineModel> DiaryPupilDisciplineList { get; set; }

        public List<DiaryDisciplinePeriodModel> DiaryDisciplinePeriodList { get; set; }

        public bool IsAccumulating { get; set; }
    }

    /// <summary>
    /// AverageMark and Presence are strings, so any formatting is done by whoever fills them;
    /// PresenceProgress is a double next to them, and nothing here derives one value from another.
    /// SchoolPeriodID and DisciplineID are plain ints with no link enforced to the lists of
    /// PupilProgressData.
    /// </summary>
    public class DiaryDisciplinePeriodModel
    {
        public int SchoolPeriodID { get; set; }

        public int DisciplineID { get; set; }

        public string DisciplineName { get; set; }

        public string AverageMark { get; set; }

        public string Presence { get; set; }

        public double PresenceProgress { get; set; }

        public List<MarkTypeModel> MarkTypes { get; set; }

        public List<DiaryDisciplinePeriodLessonMarkModel> Marks { get; set; }

        public List<DiaryDisciplinePeriodMissedLessonModel> MissedLessons { get; set; }
    }

    /// <summary>
    /// Mark is a string, while MaximumMark is a nullable int, so null means that no maximum was
    /// supplied and is distinct from 0. ClassCharacteristicIDs is a list of ids of the same shape
    /// that ClassCharacteristicsData.GetClassCharacteristics takes to produce names.
    /// </summary>
    public class DiaryDisciplinePeriodLessonMarkModel
    {
        public DateTime Day { get; set; }
        public string Topic { get; set; }
        public int MarkTypeID { get; set; }
        public string Mark { get; set; }
        public string Comment { get; set; }
        public string Homework { get; set; }
        public int? MaximumMark { get; set; }
        public List<int> ClassCharacteristicIDs { get; set; }
    }

    public class DiaryDisciplinePeriodMissedLessonModel
    {
        public DateTime Day { get; set; }

        public string Topic { get; set; }
    }

    #endregion

    #region Report

    public class PupilReportData
    {
        public List<PupilReportModel> PupilReportList { get; set; }

        public List<SchoolPeriodModel> SchoolPeriodList { get; set; }

        public List<SimpleModel> ReportTypeList { get; set; }
    }

    /// <summary>
    /// Type is an enum, while ReportTypeID and ReportTypeName describe the type separately; the
    /// class does not tie them together. IsEditAllowed is a plain flag that nothing in this class
    /// reads.
    /// </summary>
    public class PupilReportModel
    {
        public int ID { get; set; }

        public DateTime Day { get; set; }

        public ReportTypeType Type { get; set; }

        public string Message { get; set; }

        public int ReportTypeID { get; set; }

        public string ReportTypeName { get; set; }

        public string AdditionalData { get; set; }

        public string UserFullName { get; set; }

        public bool IsEditAllowed { get; set; }

        public List<FileStorageModel> FileList { get; set; }
    }

    /// <summary>
    /// The editable form of a report keeps ids in place of display names. DisciplineID is nullable,
    /// so a report can be held with no discipline, and FileList is null until assigned.
    /// </summary>
    public class PupilReportInfoModel
    {
        public int ID { get; set; }

        public DateTime Day { get; set; }

        public string Message { get; set; }

        public int PupilID { get; set; }

        public int ReportTypeID { get; set; }

        public int? DisciplineID { get; set; }

        public List<FileStorageModel> FileList { get; set; }
    }

    /// <summary>
    /// Wraps one PupilReportInfoModel together with the ReportTypes and Disciplines lists sent
    /// alongside it; the three properties are null on a new instance.
    /// </summary>
    public class PupilReportEditModel
    {
        public PupilReportInfoModel Model { get; set; }

        public List<ReportTypeModel> ReportTypes { get; set; }

        public List<SimpleModel> Disciplines { get; set; }
    }

    /// <summary>
    /// Inherits everything from SimpleModel and adds only IsDisciplineReport, so a single item fits
    /// wherever a SimpleModel is expected. A List&lt;ReportTypeModel&gt; is not assignable to a
    /// List&lt;SimpleModel&gt;, however, because List&lt;T&gt; is invariant.
    /// </summary>
    public class ReportTypeModel : SimpleModel
    {
        public bool IsDisciplineReport { get; set; }
    }

    #endregion

    #region Evaluation

    /// <summary>
    /// Reports and timesheets each come as two lists of the same item type, ReportList with
    /// ReportYearList and TimesheetList with TimesheetYearList. The class tells them apart only by
    /// which property holds them.
    /// </summary>
    public class PupilEvaluationData
    {
        public List<EvaluationTypeModel> EvaluationTypeList { get; set; }

        public List<EvaluationReportModel> ReportList { get; set; }

        public List<EvaluationReportModel> ReportYearList { get; set; }

        public List<DisciplineSimpleModel> DisciplineList { get; set; }

        public List<TimesheetReportModel> TimesheetList { get; set; }

        public List<TimesheetReportModel> TimesheetYearList { get; set; }

        public List<ProgressCertificateReportModel> ProgressCertificateList { get; set; }

        public List<PupilEducationalReportModel> EducationalReportList { get; set; }
    }

    /// <summary>
    /// A report nests three independent lists: evaluations, one comment per discipline, and
    /// name/text pairs. None of them is created here, and IsSigned is a flag set by whoever fills
    /// the object.
    /// </summary>
    public class EvaluationReportModel
    {
        public int ReportID { get; set; }

        public DateTime Date { get; set; }

        public string Name { get; set; }

        public bool IsSigned { get; set; }

        public string Comment { get; set; }

        public List<PupilEvaluationModel> PupilEvaluationList { get; set; }

        public List<EvaluationReportDisciplineModel> ReportDisciplineList { get; set; }

        public List<EvaluationReportGeneralModel> ReportGeneralList { get; set; }
    }

    public class EvaluationReportDisciplineModel
    {
        public int DisciplineID { get; set; }

        public string Comment { get; set; }
    }

    public class EvaluationReportGeneralModel
    {
        public string Name { get; set; }

        public string Text { get; set; }
    }

    /// <summary>
    /// DisciplineID is nullable, so null marks an evaluation that has no discipline, whereas an int
    /// left unset would read as 0.
    /// </summary>
    public class PupilEvaluationModel
    {
        public int EvaluationTypeID { get; set; }

        public string Name { get; set; }

        public int? DisciplineID { get; set; }
    }

    public class EvaluationTypeModel
    {
        public int ID { get; set; }

        public string Name { get; set; }
    }

    public class ProgressCertificateReportModel
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public DateTime Date { get; set; }

        public bool IsSigned { get; set; }
    }

    #endregion

    #region Evaluation/Report Sign

    public class EvaluationReportSignModel
    {
        public int ReportID { get; set; }
    }

    /// <summary>
    /// Carries ReportID together with IsYear, so a caller has to set both; IsYear defaults to false
    /// when it is left out.
    /// </summary>
    public class TimesheetReportSignModel
    {
        public int ReportID { get; set; }

        public bool IsYear { get; set; }
    }

    #endregion

    #region Timesheet

    public class TimesheetReportModel
    {
        public int ReportID { get; set; }

        public DateTime Date { get; set; }

        public string Name { get; set; }

        public string Comment { get; set; }

        public bool IsSigned { get; set; }

        public List<PupilTimesheetModel> PupilTimesheetList { get; set; }
    }

    /// <summary>
    /// Mark is an int and MarkString a string; nothing in this class derives one from the other, so
    /// each has to be filled on its own.
    /// </summary>
    public class PupilTimesheetModel
    {
        public int Mark { get; set; }

        public string MarkString { get; set; }

        public int DisciplineID { get; set; }

        public string DisciplineName { get; set; }
    }

    #endregion

    #region Educational

    /// <summary>
    /// Holds two separate structures. GeneralData groups characteristics under named groups, and
    /// DisciplineData groups them per discipline with an extra GeneralScoreValueID per discipline;
    /// each structure carries its own GlobalScoreValues list of id and name pairs.
    /// </summary>
    public class PupilEducationalReportModel
    {
        public int ReportID { get; set; }

        public string Name { get; set; }

        public bool IsSigned { get; set; }

        public DateTime Date { get; set; }

        public PupilEducationalCharacteristicGeneralGroupDataModel GeneralData { get; set; }

        public PupilEducationalCharacteristicDisciplineDataModel DisciplineData { get; set; }
    }

    public class PupilEducationalCharacteristicGeneralGroupDataModel
    {
        public List<PupilEducationalCharacteristicGeneralGroupModel> CharacteristicGroups { get; set; }

        public List<PupilEducationalScoreValueModel> GlobalScoreValues { get; set; }
    }

    public class PupilEducationalCharacteristicGeneralGroupModel
    {
        public string Name { get; set; }

        public List<PupilEducationalCharacteristicGeneralValueModel> CharacteristicGroupValues { get; set; }
    }

    /// <summary>
    /// GlobalScoreValueID is nullable, so a characteristic with no score is null rather than 0.
    /// </summary>
    public class PupilEducationalCharacteristicGeneralValueModel
    {
        public string Name { get; set; }

        public int? GlobalScoreValueID { get; set; }
    }


    public class PupilEducationalCharacteristicDisciplineDataModel
    {
        public List<PupilEducationalCharacteristicDisciplineModel> CharacteristicDisciplines { get; set; }

        public List<PupilEducationalScoreValueModel> GlobalScoreValues { get; set; }
    }

    public class PupilEducationalCharacteristicDisciplineModel
    {
        public string Name { get; set; }

        public List<PupilEducationalCharacteristicModel> Characteristics { get; set; }

        public int? GeneralScoreValueID { get; set; }
    }

    public class PupilEducationalCharacteristicModel
    {
        public string Name { get; set; }

        public int? ScoreValueID { get; set; }
    }

    public class PupilEducationalScoreValueModel
    {
        public int ID { get; set; }

        public string Name { get; set; }
    }

    #endregion

    #region Certificate

    /// <summary>
    /// A certificate is split into four part objects, each null until assigned, so readers must
    /// handle a missing part.
    /// </summary>
    public class ProgressCertificateData
    {
        public int ID { get; set; }

        public CertificateGeneralPartModel CertificateGeneralPart { get; set; }

        public CertificateProgressTypePartModel CertificateProgressTypePart { get; set; }

        public CertificateDisciplinePartModel CertificateDisciplinePart { get; set; }

        public CertificatePupilPartModel CertificatePupilPart { get; set; }
    }

    /// <summary>
    /// The three counts are plain ints; nothing here checks that MissedDaysCount or LatenessCount
    /// stay within DaysCount or stay non-negative.
    /// </summary>
    public class CertificateGeneralPartModel
    {
        public string Name { get; set; }

        public DateTime DateOfIssue { get; set; }

        public bool IsSigned { get; set; }

        public int DaysCount { get; set; }

        public int MissedDaysCount { get; set; }

        public int LatenessCount { get; set; }
    }

    public class CertificateProgressTypePartModel
    {
        public string TeacherComment { get; set; }

        public List<CertificateProgressTypeModel> ProgressTypes { get; set; }
    }

    public class CertificateProgressTypeModel
    {
        public int ProgressTypeID { get; set; }

        public string ProgressTypeName { get; set; }

        public string ProgressTypeDescription { get; set; }

        public string ProgressTypeMark { get; set; }
    }

    /// <summary>
    /// SupportMarks is a flag beside CertificateDisciplines; this class neither hides nor clears
    /// AverageMark or the other marks of those disciplines based on it.
    /// </summary>
    public class CertificateDisciplinePartModel
    {
        public bool SupportMarks { get; set; }

        public List<CertificateDisciplineModel> CertificateDisciplines { get; set; }
    }

    public class CertificateDisciplineModel
    {
        public string TeacherFullName { get; set; }

        public string DisciplineName { get; set; }

        public string AverageMark { get; set; }

        public string ClassAverageMark { get; set; }

        public string Comment1 { get; set; }

        public string Comment2 { get; set; }

        public string Comment3 { get; set; }

        public List<CertificateDisciplineProgressTypeModel> CertificateDisciplineProgressTypes { get; set; }
    }

    public class CertificateDisciplineProgressTypeModel
    {
        public int ProgressTypeID { get; set; }

        public string ProgressTypeName { get; set; }

        public string ProgressTypeMark { get; set; }
    }

    /// <summary>
    /// IsEditable and the two comments travel together. The save shape below carries the same two
    /// texts as Comment1 and Comment2 plus CertificateID, and no mapping between the two classes
    /// lives in this file.
    /// </summary>
    public class CertificatePupilPartModel
    {
        public bool IsEditable { get; set; }

        public string PupilComment1 { get; set; }

        public string PupilComment2 { get; set; }
    }

    public class CertificatePupilPartSaveModel
    {
        public int CertificateID { get; set; }

        public string Comment1 { get; set; }

        public string Comment2 { get; set; }
    }

    #endregion

    #region ClassCharacteristics

    /// <summary>
    /// Holds the full characteristic list that GetClassCharacteristics searches.
    /// </summary>
    public class ClassCharacteristicsData
    {
        public List<ClassCharacteristicModel> ClassCharacteristics { get; set; }

        /// <summary>
        /// Filters ClassCharacteristics to the entries whose ID appears in ids and returns their
        /// names. The output follows the order of ClassCharacteristics, not of ids, and repeated
        /// ids add nothing: with entries (1,"A"), (2,"B"), (3,"C") and ids [3, 1, 3], the result is
        /// ["A", "C"]. Ids that have no matching entry are skipped without error. Contains on a
        /// List is a linear scan, so the cost grows with the product of the two list sizes.
        /// </summary>
        public List<string> GetClassCharacteristics(List<int> ids)
        {
            // If either list is null, control falls through to the empty result rather than
            // throwing.
            if (ids != null && ClassCharacteristics != null)
            {
                return ClassCharacteristics
                    .Where(x => ids.Contains(x.ID))
                    .Select(x => x.Name)
                    .ToList();
            }

            // A new list is built on each call, so callers may modify the result without affecting
            // this object.
            return new List<string>();
        }
    }

    public class ClassCharacteristicModel
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public List<int> EducationalPlanIDs { get; set; }
    }

    #endregion

    #region SchoolBook

    public class SchoolBookData
    {
        public List<SchoolBookModel> SchoolBookList { get; set; }

        public List<SimpleModel> DisciplineList { get; set; }

        public List<SimpleModel> GradeList { get; set; }
    }

    /// <summary>
    /// Year, PagesNumber and DateCreated are nullable, so unknown values stay null rather than
    /// reading as 0 or DateTime.MinValue. Cover is a single file, Files a list, and DisciplineIDs
    /// and GradeIDs hold plain ids with no link enforced to the lists of SchoolBookData.
    /// </summary>
    public class SchoolBookModel
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public string Author { get; set; }

        public string Description { get; set; }

        public string Edition { get; set; }

        public DateTime? DateCreated { get; set; }

        public int? Year { get; set; }

        public int? PagesNumber { get; set; }

        public FileStorageModel Cover { get; set; }

        public List<FileStorageModel> Files { get; set; }

        public List<int> DisciplineIDs { get; set; }

        public List<int> GradeIDs { get; set; }
    }

    #endregion

    #region SchoolService

    /// <summary>
    /// Currency is a single string for the whole response rather than one per option price.
    /// </summary>
    public class SchoolServiceData
    {
        public string Currency { get; set; }

        public List<SchoolServiceModel> SchoolServices { get; set; }
    }

    /// <summary>
    /// StartDate and EndDate are non-nullable and default to DateTime.MinValue if not set; nothing
    /// here checks their order.
    /// </summary>
    public class SchoolServiceModel
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public SchoolServiceSelectionType SelectionType { get; set; }

        public List<SchoolServiceOptionModel> Options { get; set; }
    }

    /// <summary>
    /// Price is a decimal, so adding prices together picks up no binary floating-point rounding.
    /// </summary>
    public class SchoolServiceOptionModel
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public decimal Price { get; set; }

        public bool IsSelected { get; set; }
    }

    /// <summary>
    /// Orders a single option by id, whereas SchoolServiceSaveOrderOptionsModel below carries a
    /// list of option ids for the same service.
    /// </summary>
    public class SchoolServiceSaveOrderModel
    {
        public int PupiID { get; set; }

        public int SchoolServiceID { get; set; }

        public int SchoolServiceOptionID { get; set; }
    }

    public class SchoolServiceSaveOrderOptionsModel
    {
        public int PupilID { get; set; }

        public int SchoolServiceID { get; set; }

        public List<int> SchoolServiceOptionIDs { get; set; }
    }

    #endregion

    #region AccountApi

    /// <summary>
    /// Sign-in request that nests the credentials in LoginModel and adds device and app details.
    /// DeviceId is a nullable Guid while OSDeviceId is a free string, and AppID is a plain int that
    /// reads 0 when it is left out.
    /// </summary>
    public class UserSignInModel
    {
        public UserLoginModel LoginModel { get; set; }
        public Guid? DeviceId { get; set; }
        public string OSDeviceId { get; set; }
        public string Locale { get; set; }
        public string Platform { get; set; }
        public string AppVersion { get; set; }
        public int? LocationID { get; set; }
        public int AppID { get; set; }
    }

    /// <summary>
    /// Holds several identity fields side by side, and LoginType is an enum; which fields go with
    /// which login type is not decided in this class.
    /// </summary>
    public class UserLoginModel
    {
        public string UserId { get; set; }

        public string ConnectUserId { get; set; }

        public LoginType LoginType { get; set; }

        public string Identifier { get; set; }

        public string Token { get; set; }

        public string LoginProvider { get; set; }
    }

    public class ExecuteResult
    {
        public bool Success { get; set; }

        public string Message { get; set; }
    }

    /// <summary>
    /// Inherits Success and Message from ExecuteResult and adds UserId, so a caller can check
    /// Success before reading UserId.
    /// </summary>
    public class SignInResponse : ExecuteResult
    {
        public string UserId { get; set; }
    }

    #endregion

    #region TeacherApi

    public class TeacherModel
    {
        public int ID { get; set; }

        public string FullName { get; set; }

        public List<string> Disciplines { get; set; }

        public string UserID { get; set; }
    }

    public class TeacherSimpleModel
    {
        public int ID { get; set; }

        public string FullName { get; set; }
    }

    /// <summary>
    /// Photo holds a FileStorageModel while PhotoURL is a string; PhotoURL is a public field rather
    /// than a property, unlike every other member of this class. MessageGroupID is nullable, so a
    /// teacher may come with no message group.
    /// </summary>
    public class PupilTeacherModel
    {
        public int TeacherID { get; set; }

        public string TeacherFullName { get; set; }

        public List<PupilTeacherDisciplineModel> Disciplines { get; set; }

        public FileStorageModel Photo { get; set; }

        public List<PupilTeacherCustomDataModel> CustomData { get; set; }

        public int? MessageGroupID { get; set; }

        public string PhotoURL;
    }

    public class PupilTeacherCustomDataModel
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }

    public class PupilTeacherDisciplineModel
    {
        public string DisciplineName { get; set; }

        public PupilTeacherDisciplineType DisciplineType { get; set; }
    }

    /// <summary>
    /// What a teacher is to a pupil, as the teacher list groups it; sent as its number.
    /// </summary>
    public enum PupilTeacherDisciplineType
    {
        /// <summary>
        /// Explicit values keep the numbers fixed if members are reordered or new ones are
        /// inserted, and default(PupilTeacherDisciplineType) is ClassTeacher because it equals 0.
        /// </summary>
        ClassTeacher = 0,
        Discipline = 1,
        Other = 2,
    }

    public class TeacherProfileModel
    {
        public int TeacherID { get; set; }

        public string TeacherFullName { get; set; }

        public List<TeacherCustomDataModel> CustomData { get; set; }
    }

    /// <summary>
    /// Matches PupilTeacherCustomDataModel except for an extra int Type, whose meaning is not
    /// defined in this class.
    /// </summary>
    public class TeacherCustomDataModel
    {
        public string Name { get; set; }

        public string Value { get; set; }

        public int Type { get; set; }
    }

    #endregion

    #region TimetableApi

    /// <summary>
    /// Full editable lesson, with the content, a video conference, a per-pupil list and six
    /// separate file lists. Each list is null until assigned, and CourseLessonID and
    /// HomeworkDeadline are nullable so that they can be absent.
    /// </summary>
    public class TimetableItemModel
    {
        public int TimetableID { get; set; }

        /// <summary>
        /// TeacherID is marked Obsolete, so uses compile but are flagged as warnings; UserID is a
        /// separate string member further down.
        /// </summary>
        [Obsolete("31/09/2022")]
        public int? TeacherID { get; set; }

        public string Topic { get; set; }

        public string Notes { get; set; }

        public string VideoConferenceLink { get; set; }

        public VideoConferenceType VideoConferenceType { get; set; }

        public DateTime Timestamp { get; set; }

        public DateTime Date { get; set; }

        public TimetableType Type { get; set; }

        public List<TimetablePupilModel> Pupils { get; set; }

        public string UserID { get; set; }

        public List<FileStorageModel> ImageList { get; set; }

        public List<FileStorageModel> VideoList { get; set; }

        public List<FileStorageModel> FileList { get; set; }

        public bool IsPointsEnabled { get; set; }

        public List<FileStorageModel> HomeworkImageList { get; set; }

        public List<FileStorageModel> HomeworkFileList { get; set; }

        public int? CourseLessonID { get; set; }

        public bool AreAllAbsent { get; set; }

        public bool IsCanceled { get; set; }

        public DateTime? HomeworkDeadline { get; set; }
    }

    /// <summary>
    /// Mark is a non-nullable decimal, so a pupil with no mark and a mark of 0 look the same in
    /// this type. The two test ids are nullable, so either can be missing.
    /// </summary>
    public class TimetablePupilModel
    {
        public int PupilID { get; set; }

        public string FullName { get; set; }

        public bool IsPresent { get; set; }

        public bool IsOnline { get; set; }

        public decimal Mark { get; set; }

        public string Comment { get; set; }

        public int LatenessTime { get; set; }

        public int? TestPupilHomeworkID { get; set; }

        public int? TestPupilClassworkID { get; set; }

        public string Homework { get; set; }
    }

    /// <summary>
    /// HomeworkDeadline appears both here and on the nested TimetableItemModel, and nothing in this
    /// class keeps the two values in step.
    /// </summary>
    public class TimetableItemEditModel
    {
        public TimetableItemModel TimetableItemModel { get; set; }

        public List<TeacherSimpleModel> Teachers { get; set; }

        public TimetableItemEditDiaryModel DiaryModel { get; set; }

        public TimetableItemEditCourseModel CourseModel { get; set; }

        public bool IsReadOnly { get; set; }

        public DateTime? HomeworkDeadline { get; set; }
    }

    public class TimetableItemEditDiaryModel
    {
        public bool HasDiary { get; set; }

        public DiaryDisciplineClassModel DiaryDisciplineClassModel { get; set; }

        public List<MarkTypeModel> MarkTypes { get; set; }

        public int DisciplineID { get; set; }

        public int ClassID { get; set; }
    }

    public class TimetableItemEditCourseModel
    {
        public List<CourseModel> Courses { get; set; }
    }

    /// <summary>
    /// Read-only lesson view for a pupil. Mark and IsPresent are nullable, unlike in
    /// TimetablePupilModel, so null can stand for no mark or no presence entry; StartTime and
    /// EndTime are TimeSpans kept apart from Day, with no order check.
    /// </summary>
    public class TimetableItemViewModel
    {
        public int TimetableID { get; set; }

        public string TeacherFullName { get; set; }

        public string Topic { get; set; }

        public string Notes { get; set; }

        public string VideoConferenceLink { get; set; }

        public TimetableType Type { get; set; }

        public List<FileStorageModel> ImageList { get; set; }

        public List<FileStorageModel> VideoList { get; set; }

        public List<FileStorageModel> FileList { get; set; }

        public List<FileStorageModel> HomeworkImageList { get; set; }

        public List<FileStorageModel> HomeworkFileList { get; set; }

        public decimal? Mark { get; set; }

        public bool? IsPresent { get; set; }

        public string Comment { get; set; }

        public string CommentAudioUrl { get; set; }

        public int LatenessTime { get; set; }

        public FileStorageModel CourseLesson { get; set; }

        public List<FileStorageModel> Files { get; set; }

        public TimetableHomeworkModel Homework { get; set; }

        public DateTime Day { get; set; }

        public TimeSpan StartTime { get; set; }

        public TimeSpan EndTime { get; set; }

        public bool IsPointsEnabled { get; set; }
    }

    /// <summary>
    /// The HasAnswer rule below treats a null HomeworkAnswerFiles as having no files, because ?.
    /// yields null and ?? turns it into false. Whitespace-only text still counts as an answer,
    /// since IsNullOrEmpty does not trim. HomeworkStatus is stored separately and is not derived
    /// from HasAnswer.
    /// </summary>
    public class TimetableHomeworkModel
    {
        public int TimetablePupilID { get; set; }
        public string Homework { get; set; }
        public List<FileStorageModel> HomeworkImages { get; set; }
        public string HomeworkAnswer { get; set; }
        public List<FileStorageModel> HomeworkAnswerFiles { get; set; }
        public HomeworkStatus HomeworkStatus { get; set; }
        public FileStorageModel CourseLesson { get; set; }
        public List<FileStorageModel> Files { get; set; }

        /// <summary>
        /// HasAnswer is true when HomeworkAnswer has text or HomeworkAnswerFiles holds at least one
        /// file. The assignment fields Homework and Files are not consulted.
        /// </summary>
        public bool HasAnswer => !string.IsNullOrEmpty(HomeworkAnswer) || (HomeworkAnswerFiles?.Any() ?? false);
    }

    /// <summary>
    /// Adds the listed pupils to the lesson given by WorkshopTimetableID; AddToOneLesson is a flag
    /// that defaults to false, and PupilIDs is null until assigned.
    /// </summary>
    public class AddPupilToWorkshopModel
    {
        public int WorkshopTimetableID { get; set; }

        public bool AddToOneLesson { get; set; }

        public List<int> PupilIDs { get; set; }
    }

    /// <summary>
    /// Compact lesson row for timetable lists, where the Has flags summarise content without
    /// carrying it. Mark and IsPresent are nullable, as in TimetableItemViewModel.
    /// </summary>
    public class TimetableModel
    {
        public int ID { get; set; }

        public int ClassID { get; set; }

        public TimeSpan StartTime { get; set; }

        public TimeSpan EndTime { get; set; }

        public DateTime Date { get; set; }

        public string Name { get; set; }

        public string Place { get; set; }

        public TimetableType TimetableType { get; set; }

        public bool IsIndividual { get; set; }

        public bool IsHidden { get; set; }

        public bool IsCamp { get; set; }

        public bool HasPhoto { get; set; }

        public bool HasNotes { get; set; }

        public decimal? Mark { get; set; }

        public bool? IsPresent { get; set; }

        public string Teacher { get; set; }

        public bool HasVideoConference { get; set; }

        public bool HasHomework { get; set; }
    }

    /// <summary>
    /// Repeating lesson slot. DayOfWeek is an int rather than System.DayOfWeek, so its numbering is
    /// set by whoever fills it. StartPeriod and EndPeriod bound the dates and StartTime and EndTime
    /// the hours, with no order check here, and ClassRoomID is nullable while Teachers holds plain
    /// ids.
    /// </summary>
    public class LessonTimetableModel
    {
        public int ID { get; set; }

        public TimeSpan StartTime { get; set; }

        public TimeSpan EndTime { get; set; }

        public DateTime StartPeriod { get; set; }

        public DateTime EndPeriod { get; set; }

        public int DayOfWeek { get; set; }

        public int ClassID { get; set; }

        public int? ClassRoomID { get; set; }

        public int DisciplineID { get; set; }

        public List<int> Teachers { get; set; }
    }

    #endregion
}
