// Stand-in for the school web API the app calls: marks, diaries, points, presence, reports and certificates.
// The records below are this area's part of the server's data (Store), read from seed.json and
// seed.marks.json; Map adds the area's endpoints. The seed's lessons, points, presence and reports are
// written for the week of MarksSeedWeek; at start they move to the current week.
using System.Globalization;
using Newtonsoft.Json;
using SchoolApp.Shared.Extensions;
using SchoolApp.Shared.Helpers;
using SchoolApp.Shared.Models;
using static SchoolServer.Api;

namespace SchoolServer;

public partial class Store
{
    public DateTime MarksSeedWeek { get; set; }
    public List<SchoolPeriodModel> SchoolPeriods { get; set; } = new();
    public List<DisciplineRecord> Disciplines { get; set; } = new();
    public List<MarkTypeModel> MarkTypes { get; set; } = new();
    public List<DiaryLessonRecord> DiaryLessons { get; set; } = new();
    public List<MarkRecord> Marks { get; set; } = new();
    public List<ClassCharacteristicRecord> ClassCharacteristics { get; set; } = new();
    public List<TypePointModel> PointTypes { get; set; } = new();
    public List<PointRecord> PupilPoints { get; set; } = new();
    public List<SimpleModel> AbsenceTypes { get; set; } = new();
    public List<PresenceRecord> Presence { get; set; } = new();
    public List<ReportTypeModel> ReportTypes { get; set; } = new();
    public List<PupilReportRecord> PupilReports { get; set; } = new();
    public List<EvaluationRecord> PupilEvaluations { get; set; } = new();
    public List<CertificateRecord> Certificates { get; set; } = new();
}

public static class MarksApi
{
    public static void Map(WebApplication app, Store store)
    {
        lock (store.Sync)
        {
            var shift = DateTime.Today.StartOfWeek(DayOfWeek.Monday) - store.MarksSeedWeek.StartOfWeek(DayOfWeek.Monday);
            store.DiaryLessons.ForEach(x => x.Day += shift);
            store.PupilPoints.ForEach(x => x.Date += shift);
            store.Presence.ForEach(x => x.Day += shift);
            store.PupilReports.ForEach(x => x.Day += shift);
            store.SchoolPeriods.ForEach(x => { x.StartDate += shift; x.EndDate += shift; });
        }

        // The pupil a request names, when the acting user may see it.
        PersonRecord Pupil(HttpContext c, int pupilID) => store.PupilsOf(store.ActingUser(c)).FirstOrDefault(x => x.ID == pupilID);
        PersonRecord Teacher(HttpContext c)
        {
            var user = store.ActingUser(c);
            return user.UserType == UserGroupType.Teacher ? store.Teachers.FirstOrDefault(x => x.ID == user.PersonID) : null;
        }
        ClassRecord Class(int id) => store.Classes.FirstOrDefault(x => x.ID == id);
        string DisciplineName(int? id) => store.Disciplines.FirstOrDefault(x => x.ID == id)?.Name;
        List<PersonRecord> ClassPupils(int classID) => store.Pupils.Where(x => x.ClassID == classID).OrderBy(x => x.FullName).ToList();
        PupilSimpleModel Simple(PersonRecord x) => new PupilSimpleModel { ID = x.ID, FullName = x.FullName, FirstName = x.FullName.Split(' ')[0], LastName = x.FullName.Split(' ').Last(), ClassID = x.ClassID };
        // The school period of today, else the first one.
        SchoolPeriodModel CurrentPeriod() => store.SchoolPeriods.FirstOrDefault(x => x.StartDate <= DateTime.Today && DateTime.Today <= x.EndDate) ?? store.SchoolPeriods.OrderBy(x => x.StartDate).FirstOrDefault();
        bool ParseDay(string text, out DateTime day) => DateTime.TryParseExact(text, "MM/dd/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out day);
        DiaryLessonPupilMarkModel MarkModel(MarkRecord x) => new DiaryLessonPupilMarkModel { ClassLessonTimetablePupilMarkID = x.ID, PupilID = x.PupilID, MarkTypeID = x.MarkTypeID, MarkTypeValueID = x.MarkTypeValueID, Mark = x.Mark ?? 0, Comment = x.Comment, Day = store.DiaryLessons.First(l => l.ID == x.LessonID).Day, ClassCharacteristicIDs = x.ClassCharacteristicIDs };
        string MarkText(MarkRecord x) => x.MarkTypeValueID != null ? store.MarkTypes.FirstOrDefault(t => t.ID == x.MarkTypeID)?.Values?.FirstOrDefault(v => v.ID == x.MarkTypeValueID)?.Name : x.Mark?.ToString();

        #region api/Pupil, api/Teacher, api/Class (the lists the filters pick from)

        app.MapGet("api/Pupil/GetAllListByUser", (HttpContext c, bool includeAllPupil, ClassPupilGetType type) =>
        {
            lock (store.Sync)
            {
                return Json(store.PupilsOf(store.ActingUser(c)).GroupBy(x => x.ClassID).Select(g => new ClassPupilListModel
                {
                    ClassID = g.Key,
                    Name = Class(g.Key)?.Name,
                    PupilList = g.Select(x => new PupilListModel { ID = x.ID, FullName = x.FullName, ClassID = x.ClassID }).ToList(),
                }).OrderBy(x => x.Name).ToList());
            }
        }).RequireAuthorization();

        app.MapGet("api/Pupil/GetPupilPhoto", (HttpContext c) =>
        {
            lock (store.Sync)
            {
                // Every pupil the user sees, with the photo saved for it (api/User/UpdateUserPhoto), if any.
                return Json(store.PupilsOf(store.ActingUser(c)).Select(x => new PersonPhotoModel
                {
                    ID = x.ID,
                    Photo = store.Photos.GetValueOrDefault("pupil:" + x.ID) is { } photo ? new FileStorageReadonlyModel { StorageURL = photo.StorageURL, PreviewStorageURL = photo.PreviewStorageURL } : null,
                }).ToList());
            }
        }).RequireAuthorization();

        // The teachers of the classes the user sees.
        app.MapPost("api/Teacher/GetAll", (HttpContext c) =>
        {
            lock (store.Sync)
            {
                var classIDs = store.ClassIDsOf(store.ActingUser(c));
                var teacherIDs = store.Classes.Where(x => classIDs.Contains(x.ID)).SelectMany(x => x.TeacherIDs).Distinct();
                return Json(store.Teachers.Where(x => teacherIDs.Contains(x.ID)).Select(x => new TeacherModel
                {
                    ID = x.ID,
                    FullName = x.FullName,
                    Disciplines = x.Disciplines,
                    UserID = store.Users.FirstOrDefault(u => u.UserType == UserGroupType.Teacher && u.PersonID == x.ID)?.ID,
                }).ToList());
            }
        }).RequireAuthorization();

        app.MapPost("api/Class/GetAll", (HttpContext c) =>
        {
            lock (store.Sync)
            {
                var classIDs = store.ClassIDsOf(store.ActingUser(c));
                return Json(store.Classes.Where(x => classIDs.Contains(x.ID)).Select(x => new ClassModel
                {
                    ID = x.ID,
                    Name = x.Name,
                    Grade = int.TryParse(x.Name.Split('-')[0], out var grade) ? grade : 0,
                    SupervisorID = x.TeacherIDs.FirstOrDefault(),
                    SupervisorName = store.Teachers.FirstOrDefault(t => t.ID == x.TeacherIDs.FirstOrDefault())?.FullName,
                }).ToList());
            }
        }).RequireAuthorization();

        #endregion

        #region api/Diary

        // The teacher's disciplines, each with its classes, their pupils and the lessons of the current period.
        app.MapGet("api/Diary/GetDisciplineDiaryList", (HttpContext c) =>
        {
            lock (store.Sync)
            {
                var teacher = Teacher(c);
                var period = CurrentPeriod();
                return Json(new DiaryData
                {
                    StartDate = period?.StartDate ?? DateTime.Today,
                    EndDate = period?.EndDate ?? DateTime.Today,
                    SchooldPeriodID = period?.PeriodID,
                    MarkTypes = store.MarkTypes,
                    DiaryDisciplineList = store.Disciplines.Where(x => x.TeacherID == teacher?.ID).Select(d => new DiaryDisciplineModel
                    {
                        DisciplineID = d.ID,
                        DisciplineName = d.Name,
                        DiaryDisciplineClassList = d.ClassIDs.Select(Class).Where(x => x != null).Select(cl => new DiaryDisciplineClassModel
                        {
                            ClassID = cl.ID,
                            ClassName = cl.Name,
                            DiaryDataClassLessonID = cl.ID,
                            DiaryDataClassLessonType = DiaryDataClassLessonType.ClassLesson,
                            ClassPupilList = ClassPupils(cl.ID).Select(Simple).ToList(),
                            DiaryDisciplineClassLessonList = store.DiaryLessons.Where(l => l.DisciplineID == d.ID && l.ClassID == cl.ID && (period == null || period.StartDate <= l.Day && l.Day <= period.EndDate)).Select(l => new DiaryDisciplineClassLessonModel
                            {
                                ClassLessonTimetableID = l.ID,
                                Day = l.Day,
                                StartTime = l.StartTime,
                                EndTime = l.EndTime,
                                PupilMarkAny = store.Marks.Any(m => m.LessonID == l.ID),
                            }).ToList(),
                        }).ToList(),
                    }).ToList(),
                    DiaryDisciplineCourseList = new List<DiaryDisciplineCourseModel>(),
                });
            }
        }).RequireAuthorization();

        // The marks of a class's lessons of a discipline (id is the class), between two days or in a period.
        IResult LessonMarks(HttpContext c, int disciplineID, int id, DateTime? startDate, DateTime? endDate, int? schoolPeriodID)
        {
            lock (store.Sync)
            {
                var period = store.SchoolPeriods.FirstOrDefault(x => x.PeriodID == schoolPeriodID);
                var start = startDate ?? period?.StartDate ?? DateTime.MinValue;
                var end = endDate ?? period?.EndDate ?? DateTime.MaxValue;
                if (!store.Disciplines.Any(x => x.ID == disciplineID && x.TeacherID == Teacher(c)?.ID))
                {
                    return Results.StatusCode(403);
                }
                return Json(new DiaryLessonMarkData
                {
                    DiaryDisciplineLessonMarkList = store.DiaryLessons.Where(l => l.DisciplineID == disciplineID && l.ClassID == id && start <= l.Day && l.Day <= end).Select(l => new DiaryDisciplineLessonMarkModel
                    {
                        LessonTimetableID = l.ID,
                        DiaryLessonPupilMarkList = store.Marks.Where(m => m.LessonID == l.ID).Select(MarkModel).ToList(),
                    }).ToList(),
                });
            }
        }
        app.MapGet("api/Diary/GetDisciplineDiaryClassLessonList", (HttpContext c, int disciplineID, int id, DateTime startDate, DateTime endDate) => LessonMarks(c, disciplineID, id, startDate, endDate, null)).RequireAuthorization();
        app.MapGet("api/Diary/GetDisciplineDiaryClassGroupLessonList", (HttpContext c, int disciplineID, int id, DateTime startDate, DateTime endDate) => LessonMarks(c, disciplineID, id, startDate, endDate, null)).RequireAuthorization();
        app.MapGet("api/Diary/GetDisciplineDiaryClassCourseLessonList", (HttpContext c, int disciplineID, int id, int schoolPeriodID) => LessonMarks(c, disciplineID, id, null, null, schoolPeriodID)).RequireAuthorization();

        // Marks of the teacher's own lessons only; a mark without a number and a value is removed.
        app.MapPost("api/Diary/SaveClassDiaryList", async (HttpContext c) =>
        {
            var model = await Body<DiaryDisciplineClassSaveModel>(c.Request);
            lock (store.Sync)
            {
                var teacher = Teacher(c);
                var changes = model?.ChangedMarkList ?? new();
                bool Refused(DiaryLessonPupilMarkSaveModel x)
                {
                    var lesson = store.DiaryLessons.FirstOrDefault(l => l.ID == x.ClassLessonTimetableID);
                    return lesson == null || !store.Disciplines.Any(d => d.ID == lesson.DisciplineID && d.TeacherID == teacher?.ID)
                        || !ClassPupils(lesson.ClassID).Any(p => p.ID == x.PupilID) || !store.MarkTypes.Any(t => t.ID == x.MarkTypeID);
                }
                if (!changes.Any() || changes.Any(Refused))
                {
                    return Json(false);
                }
                foreach (var change in changes)
                {
                    var mark = store.Marks.FirstOrDefault(x => x.LessonID == change.ClassLessonTimetableID && x.PupilID == change.PupilID && x.MarkTypeID == change.MarkTypeID);
                    if (change.Mark == null && change.MarkTypeValueID == null)
                    {
                        store.Marks.Remove(mark);
                        continue;
                    }
                    if (mark == null)
                    {
                        mark = new MarkRecord { ID = store.Marks.Select(x => x.ID).DefaultIfEmpty().Max() + 1, LessonID = change.ClassLessonTimetableID, PupilID = change.PupilID, MarkTypeID = change.MarkTypeID };
                        store.Marks.Add(mark);
                    }
                    mark.Mark = change.Mark;
                    mark.MarkTypeValueID = change.MarkTypeValueID;
                    mark.Comment = change.Comment;
                    mark.ClassCharacteristicIDs = change.ClassCharacteristicIDs ?? new();
                }
                return Json(true);
            }
        }).RequireAuthorization();

        // A pupil's lessons and marks by discipline, and each period's marks, average and presence.
        app.MapGet("api/Diary/GetPupilProgress", (HttpContext c, int pupilID) =>
        {
            lock (store.Sync)
            {
                var pupil = Pupil(c, pupilID);
                if (pupil == null)
                {
                    return Results.StatusCode(403);
                }
                var disciplines = store.Disciplines.Where(x => x.ClassIDs.Contains(pupil.ClassID)).OrderBy(x => x.Name).ToList();
                List<DiaryLessonRecord> Lessons(DisciplineRecord d) => store.DiaryLessons.Where(l => l.DisciplineID == d.ID && l.ClassID == pupil.ClassID).OrderBy(l => l.Day).ToList();
                List<MarkRecord> LessonMarks(DiaryLessonRecord l) => store.Marks.Where(m => m.LessonID == l.ID && m.PupilID == pupil.ID).ToList();
                bool Absent(DiaryLessonRecord l) => store.Presence.Any(p => p.PupilID == pupil.ID && p.Day == l.Day.Date && !p.IsPresent);
                return Json(new PupilProgressData
                {
                    MarkTypes = store.MarkTypes,
                    SchoolPeriodList = store.SchoolPeriods,
                    DiaryPupilDisciplineList = disciplines.Select(d => new DiaryPupilDisciplineModel
                    {
                        DisciplineID = d.ID,
                        DisciplineName = d.Name,
                        DiaryDisciplineClassLessonList = Lessons(d).Select(l => new DiaryPupilDisciplineClassLessonModel
                        {
                            ClassLessonTimetableID = l.ID,
                            Day = l.Day,
                            StartTime = l.StartTime,
                            EndTime = l.EndTime,
                            Topic = l.Topic,
                            Homework = l.Homework,
                            IsPresent = !Absent(l),
                            PupilMarkAny = LessonMarks(l).Any(),
                            DiaryLessonPupilMarkList = LessonMarks(l).Select(MarkModel).ToList(),
                        }).ToList(),
                    }).ToList(),
                    DiaryDisciplinePeriodList = store.SchoolPeriods.SelectMany(p => disciplines.Select(d =>
                    {
                        var lessons = Lessons(d).Where(l => p.StartDate <= l.Day && l.Day <= p.EndDate).ToList();
                        var marks = lessons.SelectMany(LessonMarks).ToList();
                        var numbers = marks.Where(m => m.Mark != null).Select(m => m.Mark.Value).ToList();
                        var missed = lessons.Where(Absent).ToList();
                        return new DiaryDisciplinePeriodModel
                        {
                            SchoolPeriodID = p.PeriodID,
                            DisciplineID = d.ID,
                            DisciplineName = d.Name,
                            AverageMark = numbers.Any() ? numbers.Average().ToString("0.0", CultureInfo.InvariantCulture) : "",
                            Presence = $"{lessons.Count - missed.Count}/{lessons.Count}",
                            PresenceProgress = lessons.Any() ? (double)(lessons.Count - missed.Count) / lessons.Count : 0,
                            MarkTypes = store.MarkTypes.Where(t => marks.Any(m => m.MarkTypeID == t.ID)).ToList(),
                            Marks = marks.Select(m =>
                            {
                                var lesson = lessons.First(l => l.ID == m.LessonID);
                                return new DiaryDisciplinePeriodLessonMarkModel { Day = lesson.Day, Topic = lesson.Topic, Homework = lesson.Homework, MarkTypeID = m.MarkTypeID, Mark = MarkText(m), Comment = m.Comment, ClassCharacteristicIDs = m.ClassCharacteristicIDs };
                            }).ToList(),
                            MissedLessons = missed.Select(l => new DiaryDisciplinePeriodMissedLessonModel { Day = l.Day, Topic = l.Topic }).ToList(),
                        };
                    })).ToList(),
                });
            }
        }).RequireAuthorization();

        // A pupil's numeric marks, lesson by lesson.
        app.MapPost("api/Diary/GetPupilMarkList", (HttpContext c, int pupilID) =>
        {
            lock (store.Sync)
            {
                var pupil = Pupil(c, pupilID);
                if (pupil == null)
                {
                    return Results.StatusCode(403);
                }
                return Json(new PupilMarkData
                {
                    SchoolPeriodList = store.SchoolPeriods,
                    PupilMarkList = store.Marks.Where(m => m.PupilID == pupil.ID && m.Mark != null).Select(m =>
                    {
                        var lesson = store.DiaryLessons.First(l => l.ID == m.LessonID);
                        return new PupilMarkModel { Day = lesson.Day, StartTime = lesson.StartTime, EndTime = lesson.EndTime, DisciplineName = DisciplineName(lesson.DisciplineID), Mark = m.Mark };
                    }).ToList(),
                });
            }
        }).RequireAuthorization();

        #endregion

        #region api/PupilPoint

        app.MapGet("api/PupilPoint/GetPupilPointList", (HttpContext c, int pupilID) =>
        {
            lock (store.Sync)
            {
                var pupil = Pupil(c, pupilID);
                if (pupil == null)
                {
                    return Results.StatusCode(403);
                }
                return Json(new PupilPointData
                {
                    SchoolPeriodList = store.SchoolPeriods,
                    // The points of the lessons: the day's numeric marks.
                    LessonPupilPointList = store.Marks.Where(m => m.PupilID == pupil.ID && m.Mark != null).GroupBy(m => store.DiaryLessons.First(l => l.ID == m.LessonID).Day.Date)
                        .Select(g => new PupilPointModel { Date = g.Key, Point = g.Sum(m => m.Mark.Value) }).OrderBy(x => x.Date).ToList(),
                    TypePointList = store.PointTypes.Select(t => new TypePointModel
                    {
                        ID = t.ID,
                        Name = t.Name,
                        IncludeInSum = t.IncludeInSum,
                        Step = t.Step,
                        Min = t.Min,
                        Max = t.Max,
                        TypePupilPointList = store.PupilPoints.Where(p => p.PupilID == pupil.ID && p.PointTypeID == t.ID).OrderBy(p => p.Date).Select(p => new TypePupilPointModel { Point = p.Point, Comment = p.Comment, Date = p.Date }).ToList(),
                    }).ToList(),
                });
            }
        }).RequireAuthorization();

        // A teacher gives or takes points of a type (within the type's bounds) to a pupil of its classes; the answer is the new entry's ID, 0 when refused.
        app.MapPost("api/PupilPoint/SavePupilPoint", async (HttpContext c) =>
        {
            var model = await Body<PupilPointSaveModel>(c.Request);
            lock (store.Sync)
            {
                var type = store.PointTypes.FirstOrDefault(x => x.ID == model?.PointTypeID);
                if (Teacher(c) == null || Pupil(c, model?.PupilID ?? 0) == null || type == null || Math.Abs(model.Point) < type.Min || Math.Abs(model.Point) > type.Max || !ParseDay(model.DateString, out var day))
                {
                    return Json(0);
                }
                var point = new PointRecord { ID = store.PupilPoints.Select(x => x.ID).DefaultIfEmpty().Max() + 1, PupilID = model.PupilID, PointTypeID = type.ID, Point = model.Point, Comment = model.Comment, Date = day };
                store.PupilPoints.Add(point);
                return Json(point.ID);
            }
        }).RequireAuthorization();

        #endregion

        #region api/PupilPresence2

        // A class's pupils and their presence in the week of the day.
        app.MapGet("api/PupilPresence2/GetPupilPresence", (HttpContext c, int classID, string date) =>
        {
            lock (store.Sync)
            {
                if (!store.ClassIDsOf(store.ActingUser(c)).Contains(classID) || !ParseDay(date, out var day))
                {
                    return Results.StatusCode(403);
                }
                var pupils = ClassPupils(classID);
                var week = Enumerable.Range(0, 7).Select(x => day.StartOfWeek(DayOfWeek.Monday).AddDays(x)).ToList();
                var presence = store.Presence.Where(p => pupils.Any(x => x.ID == p.PupilID) && week.Contains(p.Day)).ToList();
                return Json(new PupilPresenceData
                {
                    AbsenceTypes = store.AbsenceTypes,
                    PupilList = pupils.Select(Simple).ToList(),
                    PupilPresenceList = presence.Select(p => new PresenceModel { PupilID = p.PupilID, Day = p.Day, IsPresent = p.IsPresent, AbsenceType = p.AbsenceType, Comment = p.Comment }).ToList(),
                    CanEdit = Teacher(c) != null,
                    Holidays = new List<DateTime>(),
                    PupilPresenceDays = week.Where(d => presence.Any(p => p.Day == d)).Select(d => new PupilPresenceDayModel { Day = d, AreAllAbsent = presence.Where(p => p.Day == d).All(p => !p.IsPresent) }).ToList(),
                });
            }
        }).RequireAuthorization();

        app.MapPost("api/PupilPresence2/SavePupilPresence", async (HttpContext c) =>
        {
            var model = await Body<PupilPresenceSaveData>(c.Request);
            lock (store.Sync)
            {
                var pupils = store.PupilsOf(store.ActingUser(c));
                var list = model?.PupilPresenceList ?? new();
                if (Teacher(c) == null || !ParseDay(model?.DateString, out var day) || !list.Any() || list.Any(x => !pupils.Any(p => p.ID == x.PupilID)) || list.Any(x => x.AbsenceType != 0 && !store.AbsenceTypes.Any(a => a.ID == x.AbsenceType)))
                {
                    return Json(false);
                }
                store.Presence.RemoveAll(x => x.Day == day && list.Any(p => p.PupilID == x.PupilID));
                store.Presence.AddRange(list.Select(x => new PresenceRecord { PupilID = x.PupilID, Day = day, IsPresent = x.IsPresent, AbsenceType = x.IsPresent ? 0 : x.AbsenceType, Comment = x.Comment }));
                TimetableApi.RewriteLessonPresence(store, day, list, model.RewriteType);
                return Json(true);
            }
        }).RequireAuthorization();

        app.MapGet("api/PupilPresence2/GetPupilPresenceView", (HttpContext c, int pupilID) =>
        {
            lock (store.Sync)
            {
                var pupil = Pupil(c, pupilID);
                if (pupil == null)
                {
                    return Results.StatusCode(403);
                }
                return Json(new PupilPresenceViewData
                {
                    SchoolPeriodList = store.SchoolPeriods,
                    PupilPresenceList = store.Presence.Where(x => x.PupilID == pupil.ID).OrderBy(x => x.Day).Select(x => new PresenceViewModel
                    {
                        Day = x.Day,
                        IsPresent = x.IsPresent,
                        AbsenceType = x.AbsenceType,
                        AbsenceTypeName = store.AbsenceTypes.FirstOrDefault(a => a.ID == x.AbsenceType)?.Name,
                        Comment = x.Comment,
                        AttendanceTimes = new List<string>(),
                    }).ToList(),
                });
            }
        }).RequireAuthorization();

        #endregion

        #region api/PupilReport

        app.MapGet("api/PupilReport/GetClassCharacteristics", (HttpContext c, int classID) =>
        {
            lock (store.Sync)
            {
                return Json(new ClassCharacteristicsData
                {
                    ClassCharacteristics = store.ClassCharacteristics.Where(x => x.ClassIDs.Contains(classID)).Select(x => new ClassCharacteristicModel { ID = x.ID, Name = x.Name, EducationalPlanIDs = new List<int>() }).ToList(),
                });
            }
        }).RequireAuthorization();

        app.MapPost("api/PupilReport/GetPupilReportList", (HttpContext c, int pupilID) =>
        {
            lock (store.Sync)
            {
                var pupil = Pupil(c, pupilID);
                if (pupil == null)
                {
                    return Results.StatusCode(403);
                }
                var user = store.ActingUser(c);
                return Json(new PupilReportData
                {
                    SchoolPeriodList = store.SchoolPeriods,
                    ReportTypeList = store.ReportTypes.Select(x => new SimpleModel { ID = x.ID, Name = x.Name }).ToList(),
                    PupilReportList = store.PupilReports.Where(x => x.PupilID == pupil.ID).OrderByDescending(x => x.Day).Select(x => new PupilReportModel
                    {
                        ID = x.ID,
                        Day = x.Day,
                        Type = ReportTypeType.ReportType,
                        Message = x.Message,
                        ReportTypeID = x.ReportTypeID,
                        ReportTypeName = store.ReportTypes.FirstOrDefault(t => t.ID == x.ReportTypeID)?.Name,
                        AdditionalData = DisciplineName(x.DisciplineID),
                        UserFullName = store.FindUser(x.UserID) is { } author ? store.FullName(author) : null,
                        IsEditAllowed = x.UserID == user.ID,
                        FileList = x.FileList,
                    }).ToList(),
                });
            }
        }).RequireAuthorization();

        // A new report comes with an empty pupilReportID.
        app.MapGet("api/PupilReport/EditPupilReport", (HttpContext c, int pupilID, string pupilReportID) =>
        {
            lock (store.Sync)
            {
                var reportID = int.TryParse(pupilReportID, out var id) ? id : (int?)null;
                var pupil = Pupil(c, pupilID);
                var report = store.PupilReports.FirstOrDefault(x => x.ID == reportID && x.PupilID == pupilID);
                if (pupil == null || Teacher(c) == null || (reportID != null && report?.UserID != store.ActingUser(c).ID))
                {
                    return Results.StatusCode(403);
                }
                return Json(new PupilReportEditModel
                {
                    Model = report == null
                        ? new PupilReportInfoModel { PupilID = pupil.ID, Day = DateTime.Today, ReportTypeID = store.ReportTypes.FirstOrDefault()?.ID ?? 0, FileList = new List<FileStorageModel>() }
                        : new PupilReportInfoModel { ID = report.ID, PupilID = pupil.ID, Day = report.Day, Message = report.Message, ReportTypeID = report.ReportTypeID, DisciplineID = report.DisciplineID, FileList = report.FileList },
                    ReportTypes = store.ReportTypes,
                    Disciplines = store.Disciplines.Where(x => x.ClassIDs.Contains(pupil.ClassID)).Select(x => new SimpleModel { ID = x.ID, Name = x.Name }).ToList(),
                });
            }
        }).RequireAuthorization();

        // A new report (ID 0) or the teacher's own; the answer is its ID, 0 when refused.
        app.MapPost("api/PupilReport/SavePupilReport", async (HttpContext c) =>
        {
            var model = await Body<PupilReportInfoModel>(c.Request);
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                var type = store.ReportTypes.FirstOrDefault(x => x.ID == model?.ReportTypeID);
                var report = model?.ID > 0 ? store.PupilReports.FirstOrDefault(x => x.ID == model.ID && x.UserID == user.ID) : new PupilReportRecord { ID = store.PupilReports.Select(x => x.ID).DefaultIfEmpty().Max() + 1, UserID = user.ID };
                if (Teacher(c) == null || Pupil(c, model?.PupilID ?? 0) == null || report == null || type == null || string.IsNullOrWhiteSpace(model.Message) || (type.IsDisciplineReport && DisciplineName(model.DisciplineID) == null))
                {
                    return Json(0);
                }
                report.PupilID = model.PupilID;
                report.Day = model.Day.Date;
                report.ReportTypeID = type.ID;
                report.DisciplineID = type.IsDisciplineReport ? model.DisciplineID : null;
                report.Message = model.Message;
                report.FileList = model.FileList ?? new();
                if (!store.PupilReports.Contains(report))
                {
                    store.PupilReports.Add(report);
                }
                return Json(report.ID);
            }
        }).RequireAuthorization();

        app.MapPost("api/PupilReport/GetPupilEvaluationList", (HttpContext c, int pupilID) =>
        {
            lock (store.Sync)
            {
                var pupil = Pupil(c, pupilID);
                if (pupil == null)
                {
                    return Results.StatusCode(403);
                }
                var data = store.PupilEvaluations.FirstOrDefault(x => x.PupilID == pupil.ID)?.Data ?? new PupilEvaluationData();
                data.ProgressCertificateList = store.Certificates.Where(x => x.PupilID == pupil.ID).Select(x => new ProgressCertificateReportModel
                {
                    ID = x.Data.ID,
                    Name = x.Data.CertificateGeneralPart.Name,
                    Date = x.Data.CertificateGeneralPart.DateOfIssue,
                    IsSigned = x.Data.CertificateGeneralPart.IsSigned,
                }).ToList();
                return Json(data);
            }
        }).RequireAuthorization();

        // Signing marks one report of a pupil the user sees as signed.
        void MapSign<TModel>(string name, Func<TModel, PupilEvaluationData, bool> sign)
        {
            app.MapPost($"api/PupilReport/{name}", async (HttpContext c) =>
            {
                var model = await Body<TModel>(c.Request);
                lock (store.Sync)
                {
                    var pupilIDs = store.PupilsOf(store.ActingUser(c)).Select(x => x.ID).ToList();
                    return Json(model != null && store.PupilEvaluations.Where(x => pupilIDs.Contains(x.PupilID)).Any(x => sign(model, x.Data)));
                }
            }).RequireAuthorization();
        }
        MapSign<EvaluationReportSignModel>("SignEvaluationReport", (m, d) => d.ReportList?.FirstOrDefault(x => x.ReportID == m.ReportID) is { } r && (r.IsSigned = true));
        MapSign<EvaluationReportSignModel>("SignEvaluationYearReport", (m, d) => d.ReportYearList?.FirstOrDefault(x => x.ReportID == m.ReportID) is { } r && (r.IsSigned = true));
        MapSign<TimesheetReportSignModel>("SignTimesheetReport", (m, d) => (m.IsYear ? d.TimesheetYearList : d.TimesheetList)?.FirstOrDefault(x => x.ReportID == m.ReportID) is { } r && (r.IsSigned = true));
        MapSign<EvaluationReportSignModel>("SignEducationalReport", (m, d) => d.EducationalReportList?.FirstOrDefault(x => x.ReportID == m.ReportID) is { } r && (r.IsSigned = true));

        CertificateRecord Certificate(HttpContext c, int id) => store.Certificates.FirstOrDefault(x => x.Data.ID == id && Pupil(c, x.PupilID) != null);

        app.MapGet("api/PupilReport/GetProgressCertificate", (HttpContext c, int certificateId) =>
        {
            lock (store.Sync)
            {
                var certificate = Certificate(c, certificateId);
                return certificate == null ? Results.StatusCode(403) : Json(certificate.Data);
            }
        }).RequireAuthorization();

        // The pupil's part is written by the pupil or a parent while it is editable.
        app.MapPost("api/PupilReport/SaveCertificatePupilComments", async (HttpContext c) =>
        {
            var model = await Body<CertificatePupilPartSaveModel>(c.Request);
            lock (store.Sync)
            {
                var part = Certificate(c, model?.CertificateID ?? 0)?.Data.CertificatePupilPart;
                if (part == null || !part.IsEditable || Teacher(c) != null)
                {
                    return Json(false);
                }
                part.PupilComment1 = model.Comment1;
                part.PupilComment2 = model.Comment2;
                return Json(true);
            }
        }).RequireAuthorization();

        #endregion
    }
}

public class DisciplineRecord
{
    public int ID { get; set; }
    public string Name { get; set; }
    public int TeacherID { get; set; }
    public List<int> ClassIDs { get; set; } = new();
}

public class DiaryLessonRecord
{
    public int ID { get; set; }
    public int DisciplineID { get; set; }
    public int ClassID { get; set; }
    public DateTime Day { get; set; }
    public TimeSpan StartTime { get; set; }
    public TimeSpan EndTime { get; set; }
    public string Topic { get; set; }
    public string Homework { get; set; }
}

/// <summary>
/// A mark a pupil got in a lesson: a number, or one of its mark type's values.
/// </summary>
public class MarkRecord
{
    public int ID { get; set; }
    public int LessonID { get; set; }
    public int PupilID { get; set; }
    public int MarkTypeID { get; set; }
    public int? MarkTypeValueID { get; set; }
    public int? Mark { get; set; }
    public string Comment { get; set; }
    public List<int> ClassCharacteristicIDs { get; set; } = new();
}

public class ClassCharacteristicRecord
{
    public int ID { get; set; }
    public string Name { get; set; }
    public List<int> ClassIDs { get; set; } = new();
}

public class PointRecord
{
    public int ID { get; set; }
    public int PupilID { get; set; }
    public int PointTypeID { get; set; }
    public decimal Point { get; set; }
    public string Comment { get; set; }
    public DateTime Date { get; set; }
}

/// <summary>
/// A pupil's presence on a day; AbsenceType 0 is none.
/// </summary>
public class PresenceRecord
{
    public int PupilID { get; set; }
    public DateTime Day { get; set; }
    public bool IsPresent { get; set; }
    public int AbsenceType { get; set; }
    public string Comment { get; set; }
}

public class PupilReportRecord
{
    public int ID { get; set; }
    public int PupilID { get; set; }
    public DateTime Day { get; set; }
    public int ReportTypeID { get; set; }
    public int? DisciplineID { get; set; }
    public string Message { get; set; }
    public string UserID { get; set; }
    public List<FileStorageModel> FileList { get; set; } = new();
}

/// <summary>
/// A pupil's evaluation, timesheet and educational reports as the school wrote them; signing sets IsSigned.
/// </summary>
public class EvaluationRecord
{
    public int PupilID { get; set; }
    public PupilEvaluationData Data { get; set; }
}

public class CertificateRecord
{
    public int PupilID { get; set; }
    public ProgressCertificateData Data { get; set; }
}
