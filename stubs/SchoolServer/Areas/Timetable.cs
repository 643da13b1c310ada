// Stand-in for the school web API the app calls: timetable, lessons, homework, tests, workshops and courses.
// The records below are this area's part of the server's data (Store), read from seed.json and
// seed.timetable.json; Map adds the area's endpoints.
// Lessons and workshops are weekly: a record names its weekday, and each week has its own copy of
// it (a timetable item) whose ID is the record's ID * 100000 + the day number since 2020-01-01, so
// every week the app asks for has its lessons. What a teacher or pupil saves is kept per item.
using System.Globalization;
using Newtonsoft.Json;
using SchoolApp.Shared.Helpers;
using SchoolApp.Shared.Models;
using static SchoolServer.Api;

namespace SchoolServer;

public partial class Store
{
    public List<LessonRecord> Lessons { get; set; } = new();
    public List<LessonRecord> Workshops { get; set; } = new();
    public List<SimpleModel> RatingCriteria { get; set; } = new();
    public List<ClassCourseRecord> ClassCourses { get; set; } = new();
    public List<ParentCourseRecord> ParentCourses { get; set; } = new();

    /// <summary>
    /// Filled while the server runs: a teacher's edits of a lesson, a pupil's part of a lesson
    /// (homework answer, presence, mark), ratings and completed course lessons.
    /// </summary>
    [JsonIgnore] public List<TimetableItemModel> LessonEdits { get; } = new();
    [JsonIgnore] public List<LessonPupilRecord> LessonPupils { get; } = new();
    [JsonIgnore] public List<RatingRecord> Ratings { get; } = new();
    [JsonIgnore] public List<(int LessonID, int PupilID)> CompletedCourseLessons { get; } = new();
}

/// <summary>
/// A weekly lesson of a class, or a weekly workshop (its pupils in PupilIDs).
/// </summary>
public class LessonRecord
{
    public int ID { get; set; }
    public int ClassID { get; set; }
    public int TeacherID { get; set; }
    public DayOfWeek Day { get; set; }
    public TimeSpan Start { get; set; }
    public TimeSpan End { get; set; }
    public string Name { get; set; }
    public string Place { get; set; }
    public string Topic { get; set; }
    public string Homework { get; set; }
    public string Test { get; set; }
    /// <summary>The pupils who hand the test in, each week on the lesson's day.</summary>
    public List<int> TestHandedIn { get; set; } = new();
    public string Description { get; set; }
    public int MaximumPlaces { get; set; }
    public List<int> PupilIDs { get; set; } = new();
    /// <summary>
    /// The lesson's course content (its page and files), or null when it has none.
    /// </summary>
    public FileStorageModel CourseLesson { get; set; }
    public List<FileStorageModel> Files { get; set; }
}

/// <summary>
/// One pupil in one timetable item; its ID is the TimetablePupilID the homework calls carry.
/// </summary>
public class LessonPupilRecord
{
    public int ID { get; set; }
    public int TimetableID { get; set; }
    public int PupilID { get; set; }
    public string HomeworkAnswer { get; set; }
    public List<FileStorageModel> Files { get; set; } = new();
    public HomeworkStatus Status { get; set; }
    public DateTime? AnsweredAt { get; set; }
    public int? Mark { get; set; }
    public string MarkComment { get; set; }
}

public class RatingRecord
{
    public string UserID { get; set; }
    public int LessonID { get; set; }
    public RatingType RatingType { get; set; }
    public int TeacherID { get; set; }
    public int CriteriaID { get; set; }
    public int Value { get; set; }
}

public class ClassCourseRecord
{
    public int ID { get; set; }
    public int ClassID { get; set; }
    public int TeacherID { get; set; }
    public string Name { get; set; }
    public string DisciplineName { get; set; }
    public List<CourseLessonModel> Lessons { get; set; } = new();
}

public class ParentCourseRecord : ParentCourseModel
{
    public List<ParentCourseChapterModel> Chapters { get; set; } = new();
}

public static class TimetableApi
{
    static readonly DateTime Epoch = new DateTime(2020, 1, 1);

    /// <summary>
    /// A weekly record placed on one date.
    /// </summary>
    record Item(LessonRecord Record, DateTime Date, bool IsWorkshop)
    {
        public int ID => Record.ID * 100000 + (int)(Date - Epoch).TotalDays;
    }

    static DateTime Monday(DateTime date) => date.Date.AddDays(-(((int)date.DayOfWeek + 6) % 7));

    static DateTime ParseDate(string date) =>
        DateTime.TryParseExact(date, "MM/dd/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : DateTime.Today;

    static IEnumerable<Item> Week(IEnumerable<LessonRecord> records, DateTime date, bool workshops) =>
        records.Select(x => new Item(x, Monday(date).AddDays(((int)x.Day + 6) % 7), workshops));

    /// <summary>
    /// The items of the weeks from <paramref name="from"/> to <paramref name="to"/>.
    /// </summary>
    static IEnumerable<Item> Weeks(IEnumerable<LessonRecord> records, DateTime from, DateTime to, bool workshops)
    {
        for (var week = Monday(from); week <= to; week = week.AddDays(7))
            foreach (var item in Week(records, week, workshops).Where(x => x.Date >= from.Date && x.Date <= to.Date))
                yield return item;
    }

    static Item FindItem(Store store, int id)
    {
        var record = store.Lessons.FirstOrDefault(x => x.ID == id / 100000);
        var workshop = store.Workshops.FirstOrDefault(x => x.ID == id / 100000);
        return record == null && workshop == null ? null : new Item(record ?? workshop, Epoch.AddDays(id % 100000), record == null);
    }

    static List<int> PupilIDsOf(Store store, Item item) =>
        item.IsWorkshop ? item.Record.PupilIDs : store.Pupils.Where(x => x.ClassID == item.Record.ClassID).Select(x => x.ID).ToList();

    static string TeacherName(Store store, int id) => store.FindPerson(UserGroupType.Teacher, id)?.FullName;

    /// <summary>
    /// The teacher's saved topic and notes, else the seeded ones.
    /// </summary>
    static TimetableItemModel Edit(Store store, Item item) => store.LessonEdits.FirstOrDefault(x => x.TimetableID == item.ID);

    static string Topic(Store store, Item item) => Edit(store, item)?.Topic ?? item.Record.Topic;

    static LessonPupilRecord LessonPupil(Store store, Item item, int pupilID)
    {
        var record = store.LessonPupils.FirstOrDefault(x => x.TimetableID == item.ID && x.PupilID == pupilID);
        if (record == null)
        {
            record = new LessonPupilRecord { ID = store.LessonPupils.Count + 1, TimetableID = item.ID, PupilID = pupilID };
            store.LessonPupils.Add(record);
        }
        return record;
    }

    /// <summary>
    /// The pupil's homework of the item, or null when the item sets none.
    /// </summary>
    static TimetableHomeworkModel Homework(Store store, Item item, int pupilID)
    {
        if (string.IsNullOrEmpty(item.Record.Homework) || pupilID == 0)
            return null;
        var pupil = LessonPupil(store, item, pupilID);
        return new TimetableHomeworkModel
        {
            TimetablePupilID = pupil.ID,
            Homework = item.Record.Homework,
            HomeworkImages = new(),
            HomeworkAnswer = pupil.HomeworkAnswer,
            HomeworkAnswerFiles = pupil.Files,
            HomeworkStatus = pupil.Status,
            Files = new(),
        };
    }

    /// <summary>Whether the pupil has handed the item's test in: on or after its day.</summary>
    static bool HandedIn(Item item, int pupilID) => item.Date <= DateTime.Today && item.Record.TestHandedIn.Contains(pupilID);

    static bool? IsPresent(Store store, Item item, int pupilID) =>
        Edit(store, item)?.Pupils?.FirstOrDefault(x => x.PupilID == pupilID)?.IsPresent;

    /// <summary>
    /// Writes a teacher's day presence into the pupils' lessons and workshops of that day, as the
    /// rewrite type asks: only where a pupil has no presence yet, in every lesson, in the lessons not
    /// started yet, or in none (OnlySelected).
    /// </summary>
    public static void RewriteLessonPresence(Store store, DateTime day, List<PresenceModel> list, PresenceRewriteType type)
    {
        if (type == PresenceRewriteType.OnlySelected)
            return;
        var items = Weeks(store.Lessons, day, day, false).Concat(Weeks(store.Workshops, day, day, true))
            .Where(x => type != PresenceRewriteType.RewriteFutureLessonsPresence || x.Date + x.Record.Start > DateTime.Now);
        foreach (var item in items)
        {
            var pupils = PupilIDsOf(store, item);
            var changes = list.Where(x => pupils.Contains(x.PupilID)).ToList();
            if (changes.Count == 0)
                continue;
            var edit = Edit(store, item);
            if (edit == null)
            {
                edit = new TimetableItemModel { TimetableID = item.ID };
                store.LessonEdits.Add(edit);
            }
            edit.Pupils ??= new();
            foreach (var presence in changes)
            {
                var pupil = edit.Pupils.FirstOrDefault(x => x.PupilID == presence.PupilID);
                if (pupil != null && type == PresenceRewriteType.LessonMissingPresence)
                    continue;
                if (pupil == null)
                {
                    pupil = new TimetablePupilModel { PupilID = presence.PupilID, FullName = store.FindPerson(UserGroupType.Pupil, presence.PupilID)?.FullName };
                    edit.Pupils.Add(pupil);
                }
                pupil.IsPresent = presence.IsPresent;
            }
        }
    }

    static TimetableModel Timetable(Store store, Item item, int pupilID) => new TimetableModel
    {
        ID = item.ID,
        ClassID = item.Record.ClassID,
        StartTime = item.Record.Start,
        EndTime = item.Record.End,
        Date = item.Date,
        Name = item.Record.Name,
        Place = item.Record.Place,
        TimetableType = item.IsWorkshop ? TimetableType.Workshop : TimetableType.Lesson,
        HasNotes = !string.IsNullOrEmpty(Edit(store, item)?.Notes),
        IsPresent = IsPresent(store, item, pupilID),
        Teacher = TeacherName(store, item.Record.TeacherID),
        HasHomework = !string.IsNullOrEmpty(item.Record.Homework),
    };

    static List<SchoolPeriodModel> Periods()
    {
        var start = new DateTime(DateTime.Today.Month >= 9 ? DateTime.Today.Year : DateTime.Today.Year - 1, 9, 1);
        return new List<SchoolPeriodModel>
        {
            new SchoolPeriodModel { PeriodID = 1, Name = "Semester 1", StartDate = start, EndDate = start.AddMonths(4).AddDays(-1) },
            new SchoolPeriodModel { PeriodID = 2, Name = "Semester 2", StartDate = start.AddMonths(4), EndDate = start.AddYears(1).AddDays(-1) },
        };
    }

    /// <summary>
    /// The lessons of the weeks around today: two back, one ahead.
    /// </summary>
    static IEnumerable<Item> RecentLessons(Store store, Func<LessonRecord, bool> filter) =>
        Weeks(store.Lessons.Where(filter), DateTime.Today.AddDays(-14), Monday(DateTime.Today).AddDays(13), false);

    static PersonRecord Pupil(Store store, HttpContext c, int pupilID) =>
        store.PupilsOf(store.ActingUser(c)).FirstOrDefault(x => x.ID == pupilID);

    static PersonRecord FirstPupil(Store store, HttpContext c) => store.PupilsOf(store.ActingUser(c)).FirstOrDefault();

    static int TeacherID(Store store, HttpContext c) =>
        store.ActingUser(c) is { UserType: UserGroupType.Teacher } user ? user.PersonID : 0;

    static IResult Locked(Store store, Func<IResult> answer)
    {
        lock (store.Sync)
        {
            return answer();
        }
    }

    public static void Map(WebApplication app, Store store)
    {
        #region api/Timetable

        app.MapPost("api/Timetable/GetPupilTimetable", (HttpContext c, int pupilID, string date) => Locked(store, () =>
        {
            var pupil = Pupil(store, c, pupilID);
            if (pupil == null) return Results.Forbid();
            return Json(Week(store.Lessons.Where(x => x.ClassID == pupil.ClassID), ParseDate(date), false)
                .Concat(Week(store.Workshops.Where(x => x.PupilIDs.Contains(pupilID)), ParseDate(date), true))
                .Select(x => Timetable(store, x, pupilID)).ToList());
        })).RequireAuthorization();

        app.MapPost("api/Timetable/GetClassTimetable", (int classID, string date) => Locked(store, () =>
            Json(Week(store.Lessons.Where(x => x.ClassID == classID), ParseDate(date), false).Select(x => Timetable(store, x, 0)).ToList())))
            .RequireAuthorization();

        app.MapPost("api/Timetable/GetTeacherTimetable", (int teacherID, string date) => Locked(store, () =>
            Json(Week(store.Lessons.Where(x => x.TeacherID == teacherID), ParseDate(date), false)
                .Concat(Week(store.Workshops.Where(x => x.TeacherID == teacherID), ParseDate(date), true))
                .Select(x => Timetable(store, x, 0)).ToList())))
            .RequireAuthorization();

        app.MapGet("api/Timetable/GetTeacherHomeworks", (int teacherID) => Locked(store, () => Json(new TeacherHomeworkModel
        {
            // The answers handed in and not reviewed yet, of the teacher's lessons.
            Homeworks = store.LessonPupils.Where(x => x.AnsweredAt != null && x.Status == HomeworkStatus.NotReviewed)
                .Select(x => (Pupil: x, Item: FindItem(store, x.TimetableID), Person: store.FindPerson(UserGroupType.Pupil, x.PupilID)))
                .Where(x => x.Item.Record.TeacherID == teacherID && !x.Item.IsWorkshop)
                .Select(x => new TeacherHomeworkLessonModel
                {
                    PupilID = x.Pupil.PupilID,
                    PupilFullName = x.Person?.FullName,
                    ClassName = store.Classes.FirstOrDefault(k => k.ID == x.Person?.ClassID)?.Name,
                    ClassLessonTimetablePupilID = x.Pupil.ID,
                    Homework = x.Item.Record.Homework,
                    HomeworkAnswer = x.Pupil.HomeworkAnswer,
                    HomeworkAnswerFiles = x.Pupil.Files,
                    HomeworkCompleteDate = x.Pupil.AnsweredAt,
                    Topic = Topic(store, x.Item),
                    DisciplineName = x.Item.Record.Name,
                    Day = x.Item.Date,
                    TimeString = $"{x.Item.Record.Start:hh\\:mm}-{x.Item.Record.End:hh\\:mm}",
                    Mark = x.Pupil.Mark,
                    MarkComment = x.Pupil.MarkComment,
                }).ToList(),
            WorkshopHomeworks = new(),
            CourseHomeworks = new(),
        }))).RequireAuthorization();

        app.MapPost("api/Timetable/SaveTeacherHomework", async (HttpContext c) =>
        {
            var model = await Body<TeacherHomeworkLessonSaveModel>(c.Request);
            return Locked(store, () =>
            {
                var pupil = store.LessonPupils.FirstOrDefault(x => x.ID == model?.ClassLessonTimetablePupilID);
                if (pupil == null || FindItem(store, pupil.TimetableID).Record.TeacherID != TeacherID(store, c)) return Json(false);
                pupil.Status = model.IsReviewed ? HomeworkStatus.Reviewed : HomeworkStatus.NotReviewed;
                pupil.Mark = model.Mark;
                pupil.MarkComment = model.MarkComment;
                return Json(true);
            });
        }).RequireAuthorization();

        #endregion

        #region api/TimetableItem

        app.MapGet("api/TimetableItem/GetTimetableItem", (HttpContext c, int timetableID, int pupilID) => Locked(store, () =>
        {
            var item = FindItem(store, timetableID);
            if (item == null) return Results.NotFound();
            var edit = Edit(store, item);
            var pupil = edit?.Pupils?.FirstOrDefault(x => x.PupilID == pupilID);
            return Json(new SchoolApp.Shared.Models.TimetableItemViewModel
            {
                TimetableID = item.ID,
                TeacherFullName = TeacherName(store, item.Record.TeacherID),
                Topic = Topic(store, item),
                Notes = edit?.Notes,
                Type = item.IsWorkshop ? TimetableType.Workshop : TimetableType.Lesson,
                ImageList = new(), VideoList = new(), FileList = new(), HomeworkImageList = new(), HomeworkFileList = new(),
                CourseLesson = item.Record.CourseLesson,
                Files = item.Record.Files,
                Mark = pupil?.Mark > 0 ? pupil.Mark : null,
                IsPresent = pupil?.IsPresent,
                Homework = Homework(store, item, Pupil(store, c, pupilID)?.ID ?? 0),
                Day = item.Date,
                StartTime = item.Record.Start,
                EndTime = item.Record.End,
            });
        })).RequireAuthorization();

        app.MapPost("api/TimetableItem/EditTimetableItem", (HttpContext c, int timetableID) => Locked(store, () =>
        {
            var item = FindItem(store, timetableID);
            if (item == null) return Results.NotFound();
            var edit = Edit(store, item);
            return Json(new TimetableItemEditModel
            {
                TimetableItemModel = new TimetableItemModel
                {
                    TimetableID = item.ID,
                    TeacherID = item.Record.TeacherID,
                    Topic = Topic(store, item),
                    Notes = edit?.Notes,
                    Date = item.Date,
                    Type = item.IsWorkshop ? TimetableType.Workshop : TimetableType.Lesson,
                    Pupils = PupilIDsOf(store, item).Select(id => new TimetablePupilModel
                    {
                        PupilID = id,
                        FullName = store.FindPerson(UserGroupType.Pupil, id)?.FullName,
                        IsPresent = IsPresent(store, item, id) ?? true,
                        Mark = edit?.Pupils?.FirstOrDefault(x => x.PupilID == id)?.Mark ?? 0,
                        Homework = item.Record.Homework,
                    }).ToList(),
                    ImageList = new(), VideoList = new(), FileList = new(), HomeworkImageList = new(), HomeworkFileList = new(),
                },
                Teachers = store.Teachers.Select(x => new TeacherSimpleModel { ID = x.ID, FullName = x.FullName }).ToList(),
                IsReadOnly = item.Record.TeacherID != TeacherID(store, c),
            });
        })).RequireAuthorization();

        app.MapPost("api/TimetableItem/SaveTimetableItem", async (HttpContext c) =>
        {
            var model = await Body<TimetableItemModel>(c.Request);
            return Locked(store, () =>
            {
                // Only the lesson's own teacher saves it.
                var item = model == null ? null : FindItem(store, model.TimetableID);
                if (item == null || item.Record.TeacherID != TeacherID(store, c)) return Json(false);
                store.LessonEdits.RemoveAll(x => x.TimetableID == item.ID);
                store.LessonEdits.Add(model);
                return Json(true);
            });
        }).RequireAuthorization();

        // A pupil's answer to a lesson's, a workshop's or a course lesson's homework; the pupil's
        // own (or its parent's) and not reviewed yet.
        foreach (var path in new[] { "SaveTimetableHomework", "SaveWorkshopTimetableHomework", "SaveTimetableCourseHomework" })
        {
            app.MapPost("api/TimetableItem/" + path, async (HttpContext c) =>
            {
                var model = await Body<TimetableHomeworkModel>(c.Request);
                return Locked(store, () =>
                {
                    var pupil = store.LessonPupils.FirstOrDefault(x => x.ID == model?.TimetablePupilID);
                    if (pupil == null || Pupil(store, c, pupil.PupilID) == null || pupil.Status == HomeworkStatus.Reviewed) return Json(false);
                    pupil.HomeworkAnswer = model.HomeworkAnswer;
                    pupil.Files = model.HomeworkAnswerFiles ?? new();
                    pupil.AnsweredAt = DateTime.Now;
                    return Json(true);
                });
            }).RequireAuthorization();
        }

        app.MapPost("api/TimetableItem/AddPupilToWorkshop", async (HttpContext c) =>
        {
            var model = await Body<AddPupilToWorkshopModel>(c.Request);
            return Locked(store, () =>
            {
                var item = model == null ? null : FindItem(store, model.WorkshopTimetableID);
                if (item is not { IsWorkshop: true } || item.Record.TeacherID != TeacherID(store, c)) return Json(false);
                item.Record.PupilIDs.AddRange(model.PupilIDs.Except(item.Record.PupilIDs));
                return Json(true);
            });
        }).RequireAuthorization();

        app.MapGet("api/Pupil/GetWorkshopAvailablePupils", (int workshopTimetableID) => Locked(store, () =>
        {
            var item = FindItem(store, workshopTimetableID);
            if (item is not { IsWorkshop: true }) return Results.NotFound();
            return Json(new WorkshopAvailablePupilModel
            {
                WorkshopTimetableID = workshopTimetableID,
                // A pupil in another workshop at the same time is not available.
                Pupils = store.Pupils.Where(x => !item.Record.PupilIDs.Contains(x.ID)).Select(x =>
                {
                    var other = store.Workshops.FirstOrDefault(w => w.PupilIDs.Contains(x.ID) && w.Day == item.Record.Day && w.Start < item.Record.End && item.Record.Start < w.End);
                    return new WorkshopPupilModel { PupilID = x.ID, FullName = x.FullName, ClassName = store.Classes.FirstOrDefault(k => k.ID == x.ClassID)?.Name, IsAvailable = other == null, AnotherWorkshopName = other?.Name };
                }).ToList(),
            });
        })).RequireAuthorization();

        #endregion

        #region api/PupilDaybook

        app.MapPost("api/PupilDaybook/GetPupilDaybook", (HttpContext c, int pupilID, string date) => Locked(store, () =>
        {
            var pupil = Pupil(store, c, pupilID);
            if (pupil == null) return Results.Forbid();
            return Json(new PupilDaybookData
            {
                DaybookLessonList = Week(store.Lessons.Where(x => x.ClassID == pupil.ClassID), ParseDate(date), false).Select(x => new DaybookLessonModel
                {
                    LessonID = x.ID,
                    Day = x.Date,
                    StartTime = x.Record.Start,
                    EndTime = x.Record.End,
                    DisciplineName = x.Record.Name,
                    Topic = Topic(store, x),
                    Notes = Edit(store, x)?.Notes,
                    Homework = Homework(store, x, pupilID),
                    // The homework due at this lesson: the one set at the week before's.
                    LastHomework = Homework(store, x with { Date = x.Date.AddDays(-7) }, pupilID),
                    TeacherFullName = TeacherName(store, x.Record.TeacherID),
                    ClassroomName = x.Record.Place,
                    Marks = new(),
                    IsPresent = IsPresent(store, x, pupilID),
                    ClassTestModels = new(),
                    HomeworkTestModels = new(),
                    LessonType = LessonType.RegularLesson,
                }).ToList(),
            });
        })).RequireAuthorization();

        app.MapPost("api/PupilDaybook/GetPupilLessonTask", async (HttpContext c) =>
        {
            var request = await Body<PupilLessonRequest>(c.Request);
            return Locked(store, () =>
            {
                var pupil = Pupil(store, c, request?.PupilID ?? 0);
                if (pupil == null) return Results.Forbid();
                var lessons = RecentLessons(store, x => x.ClassID == pupil.ClassID && !string.IsNullOrEmpty(x.Homework)).ToList();
                return Json(new PupilLessonTaskData
                {
                    LessonTaskList = lessons.Select(x =>
                    {
                        var homework = Homework(store, x, pupil.ID);
                        return new LessonTaskModel
                        {
                            LessonID = x.ID,
                            Day = x.Date,
                            DeadlineDay = x.Date.AddDays(7),
                            StartTime = x.Record.Start,
                            EndTime = x.Record.End,
                            DisciplineID = x.Record.ID,
                            DisciplineName = x.Record.Name,
                            Topic = Topic(store, x),
                            Homework = homework,
                            TestModels = new(),
                            Status = homework.HomeworkStatus == HomeworkStatus.Reviewed ? LessonTaskDetailStatus.Done : homework.HomeworkAnswer != null ? LessonTaskDetailStatus.Awaiting : LessonTaskDetailStatus.Available,
                            Marks = homework.HomeworkStatus == HomeworkStatus.Reviewed && LessonPupil(store, x, pupil.ID).Mark is int mark ? new() { mark.ToString() } : new(),
                            LessonType = LessonType.RegularLesson,
                        };
                    }).ToList(),
                    DisciplineList = lessons.GroupBy(x => x.Record.Name).Select(x => new DisciplineSimpleModel { ID = x.First().Record.ID, Name = x.Key }).ToList(),
                    WorkshopList = new(),
                    SchoolPeriodList = Periods(),
                });
            });
        }).RequireAuthorization();

        app.MapPost("api/PupilDaybook/GetPupilTest", (HttpContext c, int pupilID) => Locked(store, () =>
        {
            var pupil = Pupil(store, c, pupilID);
            if (pupil == null) return Results.Forbid();
            return Json(new PupilTestData
            {
                // A test handed in is open to review (Test, completed); one not handed in by its day is Warned.
                TestList = RecentLessons(store, x => x.ClassID == pupil.ClassID && !string.IsNullOrEmpty(x.Test))
                    .Select(x => new PupilTestModel
                    {
                        TestID = x.ID, TestName = x.Record.Test, TestPupilID = LessonPupil(store, x, pupil.ID).ID, DueDate = x.Date,
                        IsCompleted = HandedIn(x, pupil.ID), Status = !HandedIn(x, pupil.ID) && x.Date < DateTime.Today ? LessonTestStatus.Warned : LessonTestStatus.Test,
                        Day = x.Date, StartTime = x.Record.Start, EndTime = x.Record.End, DisciplineName = x.Record.Name, IsClass = true,
                    }).ToList(),
                SchoolPeriodList = Periods(),
            });
        })).RequireAuthorization();

        app.MapPost("api/PupilDaybook/GetTeacherTest", (HttpContext c) => Locked(store, () =>
        {
            var teacherID = TeacherID(store, c);
            return Json(new TeacherTestData
            {
                TestList = RecentLessons(store, x => x.TeacherID == teacherID && !string.IsNullOrEmpty(x.Test)).Select(x =>
                {
                    var pupils = PupilIDsOf(store, x);
                    var done = pupils.Count(p => HandedIn(x, p));
                    // Tests handed in wait for checking; past their day with pupils missing they are late.
                    var status = done > 0 ? LessonTestStatus.NotCheckedFilled : x.Date < DateTime.Today && pupils.Any() ? LessonTestStatus.Late
                        : x.Date < DateTime.Today ? LessonTestStatus.CompletedOpen : LessonTestStatus.AvailableOpen;
                    return new TeacherTestModel
                    {
                        LessonID = x.ID, LessonType = LessonType.RegularLesson, Day = x.Date, StartTime = x.Record.Start, EndTime = x.Record.End, DisciplineName = x.Record.Name,
                        Tests = new() { new TeacherTestInfoModel { TestID = x.ID, TestName = x.Record.Test, TestPupilIDs = pupils.Select(p => LessonPupil(store, x, p).ID).ToList(), Status = status, CompletedNumber = done, TotalNumber = pupils.Count, DueDate = x.Date, IsClass = true } },
                    };
                }).ToList(),
                SchoolPeriodList = Periods(),
            });
        })).RequireAuthorization();

        app.MapGet("api/PupilDaybook/GetTeacherRating", (HttpContext c, int lessonID, RatingType ratingType) => Locked(store, () =>
        {
            var item = FindItem(store, lessonID);
            if (item == null) return Results.NotFound();
            var user = store.ActingUser(c);
            return Json(new TeacherRatingData
            {
                TeacherRatings = new() { new TeacherRatingModel
                {
                    TeacherID = item.Record.TeacherID,
                    TeacherFullName = TeacherName(store, item.Record.TeacherID),
                    Criterias = store.RatingCriteria.Select(x => new TeacherRatingCriteriaModel
                    {
                        CriteriaID = x.ID,
                        CriteriaName = x.Name,
                        Value = store.Ratings.FirstOrDefault(r => r.UserID == user.ID && r.LessonID == lessonID && r.RatingType == ratingType && r.TeacherID == item.Record.TeacherID && r.CriteriaID == x.ID)?.Value ?? 0,
                    }).ToList(),
                } },
            });
        })).RequireAuthorization();

        app.MapPost("api/PupilDaybook/SaveTeacherRating", async (HttpContext c) =>
        {
            var model = await Body<TeacherRatingSaveData>(c.Request);
            return Locked(store, () =>
            {
                // A rating is 1 to 5 stars for a criterion of the lesson's teacher (0: not rated); at least one is rated.
                var item = model == null ? null : FindItem(store, model.LessonID);
                var ratings = model?.TeacherRatings?.SelectMany(t => (t.Criterias ?? new()).Select(x => new RatingRecord { UserID = store.ActingUser(c).ID, LessonID = model.LessonID, RatingType = model.RatingType, TeacherID = t.TeacherID, CriteriaID = x.CriteriaID, Value = x.Value })).ToList();
                if (item == null || ratings.All(x => x.Value == 0) || ratings.Any(x => x.TeacherID != item.Record.TeacherID || x.Value < 0 || x.Value > 5 || store.RatingCriteria.All(k => k.ID != x.CriteriaID))) return Json(false);
                store.Ratings.RemoveAll(x => ratings.Any(r => r.UserID == x.UserID && r.LessonID == x.LessonID && r.RatingType == x.RatingType && r.CriteriaID == x.CriteriaID));
                store.Ratings.AddRange(ratings);
                return Json(true);
            });
        }).RequireAuthorization();

        #endregion

        #region api/Workshop, api/WorkshopTimetable

        app.MapPost("api/Workshop/GetWorkshopSelectList", (HttpContext c, int pupilID) => Locked(store, () =>
        {
            if (Pupil(store, c, pupilID) == null) return Results.Forbid();
            return Json(new WorkshopSelectData
            {
                IsEditable = true,
                WorkshopSelects = store.Workshops.GroupBy(x => (x.Day, x.Start, x.End)).OrderBy(x => ((int)x.Key.Day + 6) % 7).ThenBy(x => x.Key.Start).Select(x => new WorkshopSelectModel
                {
                    DayOfWeek = x.Key.Day,
                    StartTime = x.Key.Start,
                    EndTime = x.Key.End,
                    Workshops = x.Select(w => new WorkshopSelectWorkshopModel { WorkshopTimeTableID = w.ID, WorkshopName = w.Name, Description = w.Description, IsSelected = w.PupilIDs.Contains(pupilID), MaximumPlaces = w.MaximumPlaces, TakenPlaces = w.PupilIDs.Count }).ToList(),
                }).ToList(),
            });
        })).RequireAuthorization();

        app.MapPost("api/Workshop/SaveWorkshopSelectList", async (HttpContext c) =>
        {
            var model = await Body<WorkshopSelectSaveData>(c.Request);
            return Locked(store, () =>
            {
                if (model?.Models == null || Pupil(store, c, model.PupilID) == null) return Json(false);
                var choices = model.Models.Select(x => (Workshop: store.Workshops.FirstOrDefault(w => w.ID == x.WorkshopTimeTableID), x.IsSelected)).ToList();
                // Refused whole when a workshop is unknown or a newly chosen one is full.
                if (choices.Any(x => x.Workshop == null || x.IsSelected && !x.Workshop.PupilIDs.Contains(model.PupilID) && x.Workshop.PupilIDs.Count >= x.Workshop.MaximumPlaces)) return Json(false);
                foreach (var (workshop, selected) in choices)
                {
                    workshop.PupilIDs.Remove(model.PupilID);
                    if (selected) workshop.PupilIDs.Add(model.PupilID);
                }
                return Json(true);
            });
        }).RequireAuthorization();

        app.MapGet("api/Workshop/GetWorkshopClasses", (int classID, string startDate, string endDate) => Locked(store, () =>
        {
            var pupils = store.Pupils.Where(x => x.ClassID == classID).ToList();
            return Json(new WorkshopClassData
            {
                Timetables = Weeks(store.Workshops, ParseDate(startDate), ParseDate(endDate), true).GroupBy(x => x.Date).Select(x => new WorkshopClassTimetableModel
                {
                    Day = x.Key,
                    Workshops = x.Select(w => new WorkshopClassModel
                    {
                        WorkshopID = w.Record.ID,
                        WorkshopName = w.Record.Name,
                        StartTime = w.Record.Start,
                        EndTime = w.Record.End,
                        Teachers = new() { new WorkshopClassTeacherModel { ID = w.Record.TeacherID, Name = TeacherName(store, w.Record.TeacherID) } },
                        Pupils = pupils.Where(p => w.Record.PupilIDs.Contains(p.ID)).Select(p => new WorkshopClassPupilModel { ID = p.ID, Name = p.FullName }).ToList(),
                    }).Where(w => w.Pupils.Any()).ToList(),
                }).Where(x => x.Workshops.Any()).ToList(),
            });
        })).RequireAuthorization();

        app.MapPost("api/WorkshopTimetable/GetWorkshopTimetable", (HttpContext c, string date) => Locked(store, () =>
        {
            // The workshops the user leads or whose pupils (itself, its children) attend.
            var user = store.ActingUser(c);
            var pupilIDs = store.PupilsOf(user).Select(x => x.ID).ToList();
            return Json(Week(store.Workshops.Where(x => x.TeacherID == TeacherID(store, c) || user.UserType != UserGroupType.Teacher && x.PupilIDs.Intersect(pupilIDs).Any()), ParseDate(date), true)
                .Select(x => Timetable(store, x, 0)).ToList());
        })).RequireAuthorization();

        app.MapPost("api/Class/GetTeacherClasses", (HttpContext c) => Locked(store, () =>
            Json(store.Classes.Where(x => x.TeacherIDs.Contains(TeacherID(store, c))).Select(x => new ClassModel
            {
                ID = x.ID,
                Name = x.Name,
                Grade = int.TryParse(x.Name.Split('-')[0], out var grade) ? grade : 0,
                SupervisorID = x.TeacherIDs.FirstOrDefault(),
                SupervisorName = TeacherName(store, x.TeacherIDs.FirstOrDefault()),
            }).ToList()))).RequireAuthorization();

        #endregion

        #region api/ClassCourse, api/Course

        app.MapPost("api/ClassCourse/GetPupilClassCourseList", (HttpContext c, int pupilID) => Locked(store, () =>
        {
            var pupil = Pupil(store, c, pupilID);
            if (pupil == null) return Results.Forbid();
            var period = Periods().First(x => x.StartDate <= DateTime.Today && DateTime.Today <= x.EndDate);
            return Json(new PupilClassCourseListData
            {
                SchoolPeriodList = Periods(),
                ClassCourseList = store.ClassCourses.Where(x => x.ClassID == pupil.ClassID).Select(x => new PupilClassCourseInfo
                {
                    ID = x.ID, PeriodID = period.PeriodID, IsWholeYear = true, Name = x.Name, DisciplineName = x.DisciplineName, TeacherFullName = TeacherName(store, x.TeacherID),
                }).ToList(),
            });
        })).RequireAuthorization();

        app.MapPost("api/ClassCourse/GetPupilClassCourse", (HttpContext c, int pupilID, int classCourseID) => Locked(store, () =>
        {
            var pupil = Pupil(store, c, pupilID);
            var course = store.ClassCourses.FirstOrDefault(x => x.ID == classCourseID && x.ClassID == pupil?.ClassID);
            if (course == null) return Results.NotFound();
            return Json(new PupilClassCourseData
            {
                ClassCourseID = course.ID,
                IsConsecutive = true,
                CourseLessonList = course.Lessons.Select(x => new PupilCourseLessonModel
                {
                    ID = x.ID, LessonID = x.ID, Index = x.CourseIndex, Topic = x.Name, IsCompleted = store.CompletedCourseLessons.Contains((x.ID, pupilID)),
                    CourseLesson = x.CourseLesson, Files = x.Files ?? new(), Marks = new(), ClassTestModels = new(), HomeworkTestModels = new(),
                }).ToList(),
            });
        })).RequireAuthorization();

        // The course lesson calls carry only the lesson: the pupil is the signed-in one (a
        // parent's first child).
        app.MapPost("api/ClassCourse/GetClassCourseLessonStatus", (HttpContext c, int lessonID) => Locked(store, () =>
            Json(store.CompletedCourseLessons.Contains((lessonID, FirstPupil(store, c)?.ID ?? 0))))).RequireAuthorization();

        app.MapPost("api/ClassCourse/CompleteClassCourseLesson", (HttpContext c, int lessonID) => Locked(store, () =>
        {
            var pupil = FirstPupil(store, c);
            if (pupil == null || !store.ClassCourses.Any(x => x.ClassID == pupil.ClassID && x.Lessons.Any(l => l.ID == lessonID))) return Json(false);
            if (!store.CompletedCourseLessons.Contains((lessonID, pupil.ID))) store.CompletedCourseLessons.Add((lessonID, pupil.ID));
            return Json(true);
        })).RequireAuthorization();

        app.MapGet("api/Course/GetParentCourseList", () => Locked(store, () => Json(new ParentCourseData
        {
            ParentCourses = store.ParentCourses.Select(x => new ParentCourseModel { ID = x.ID, Name = x.Name, Description = x.Description }).ToList(),
        }))).RequireAuthorization();

        app.MapGet("api/Course/GetParentCourseChapterList", (int courceID) => Locked(store, () =>
            store.ParentCourses.FirstOrDefault(x => x.ID == courceID) is { } course
                ? Json(new ParentCourseChapterData { ID = course.ID, Chapters = course.Chapters }) : Results.NotFound())).RequireAuthorization();

        #endregion
    }
}
