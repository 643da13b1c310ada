// Stand-in for the school web API the app calls: calendar, meetings, polls, staff tasks, library and loyalty points.
// The records below are this area's part of the server's data (Store), read from seed.json and
// seed.calendar.json; Map adds the area's endpoints. Days of events, meeting slots and loans are
// kept as offsets from today, so the app's current month shows them on any date.
using Newtonsoft.Json;
using SchoolApp.Shared.Models;
using static SchoolServer.Api;

namespace SchoolServer;

public partial class Store
{
    public List<PollRecord> Polls { get; set; } = new();
    public List<CalendarEventRecord> CalendarEvents { get; set; } = new();
    public List<StopDaysRecord> StopDays { get; set; } = new();
    public List<MeetingConfigurationRecord> MeetingConfigurations { get; set; } = new();
    public List<MeetingRecord> Meetings { get; set; } = new();
    public List<UserTaskRecord> UserTasks { get; set; } = new();
    public List<SchoolBookModel> SchoolBooks { get; set; } = new();
    public List<SimpleModel> BookDisciplines { get; set; } = new();
    public List<SimpleModel> BookGrades { get; set; } = new();
    public List<LibraryResourceRecord> LibraryResources { get; set; } = new();
    public List<SimpleModel> LibraryCategories { get; set; } = new();
    public List<SimpleModel> LibraryResourceTypes { get; set; } = new();
    public List<SimpleModel> LibraryTags { get; set; } = new();
    public List<LoanRecord> Loans { get; set; } = new();
    public LoyaltyRecord Loyalty { get; set; } = new();

    public UserRecord UserOfPerson(UserGroupType type, int personID) => Users.FirstOrDefault(x => x.UserType == type && x.PersonID == personID);
}

public static class CalendarApi
{
    public static void Map(WebApplication app, Store store)
    {
        #region api/Calendar

        // The events of the pupil's class (or the whole school), the meetings the user booked and
        // the pupil's stop days.
        app.MapPost("api/Calendar/GetPupilCalendarList", (HttpContext c, int pupilID) =>
        {
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                var pupil = store.PupilsOf(user).FirstOrDefault(x => x.ID == pupilID);
                if (pupil == null)
                {
                    return Results.NotFound();
                }
                var stopDays = store.StopDays.FirstOrDefault(x => x.PupilID == pupil.ID);
                return Json(CalendarData(store, user, new List<int> { pupil.ClassID }, stopDays == null ? null : new CalendarStopDaysModel { Amount = stopDays.Amount, UsedDates = stopDays.UsedDays.Select(Day).ToList() }));
            }
        }).RequireAuthorization();

        // The events of the classes a teacher teaches and its meetings, booked or at its own times.
        app.MapGet("api/Calendar/GetPersonCalendarList", (HttpContext c) =>
        {
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                return Json(CalendarData(store, user, store.ClassIDsOf(user), null));
            }
        }).RequireAuthorization();

        app.MapGet("api/Calendar/GetMeetingConfigurationPersons", (HttpContext c) =>
        {
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                return Json(new MeetingConfigurationPersonData
                {
                    Persons = store.MeetingConfigurations.Where(x => x.UserID != user.ID).GroupBy(x => x.UserID).Select(g => new MeetingConfigurationPersonModel
                    {
                        ID = g.Key,
                        FullName = store.FullName(store.FindUser(g.Key)),
                        Configurations = g.Select(x => new MeetingConfigurationSimpleModel { ID = x.ID, Name = x.Name, Period = x.Period }).ToList(),
                    }).ToList(),
                });
            }
        }).RequireAuthorization();

        // The free times of a configuration: its times on each of its days, less the ones booked.
        app.MapGet("api/Calendar/GetPersonAvailableTimes", (int configurationID) =>
        {
            lock (store.Sync)
            {
                var configuration = store.MeetingConfigurations.FirstOrDefault(x => x.ID == configurationID);
                if (configuration == null)
                {
                    return Results.NotFound();
                }
                return Json(new MeetingPersonAvailabilityData
                {
                    Name = configuration.Name,
                    Days = configuration.Days.Select(Day).Select(day => new PersonAvailableDayModel
                    {
                        Day = day.ToString("MM.dd.yyyy"),
                        Times = configuration.Times.Where(t => !store.Meetings.Any(m => m.ConfigurationID == configuration.ID && m.Day == day && m.StartTime == t.Start))
                            .Select(t => new PersonAvailableDayTimeModel { Day = day.ToString("MM.dd.yyyy"), Name = $"{t.Start:hh\\:mm} - {t.End:hh\\:mm}", StartTime = t.Start, EndTime = t.End }).ToList(),
                    }).Where(x => x.Times.Any()).ToList(),
                });
            }
        }).RequireAuthorization();

        app.MapPost("api/Calendar/CreateMeeting", async (HttpContext c) =>
        {
            var model = await Body<MeetingCreateModel>(c.Request);
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                var configuration = store.MeetingConfigurations.FirstOrDefault(x => x.ID == model?.ConfigurationID);
                var day = DateTime.TryParseExact(model?.Day, "MM.dd.yyyy", null, System.Globalization.DateTimeStyles.None, out var d) ? d : DateTime.MinValue;
                // Only a free time of one of the configuration's days can be booked.
                if (configuration == null || !configuration.Days.Select(Day).Contains(day) || !configuration.Times.Any(t => t.Start == model.StartTime && t.End == model.EndTime)
                    || store.Meetings.Any(m => m.ConfigurationID == configuration.ID && m.Day == day && m.StartTime == model.StartTime))
                {
                    return Results.BadRequest();
                }
                var meeting = new MeetingRecord { ID = store.Meetings.Select(x => x.ID).DefaultIfEmpty(1000).Max() + 1, ConfigurationID = configuration.ID, UserID = user.ID, Day = day, StartTime = model.StartTime, EndTime = model.EndTime, Notes = model.Notes };
                store.Meetings.Add(meeting);
                return Json(MeetingModel(store, meeting, user));
            }
        }).RequireAuthorization();

        app.MapPost("api/Calendar/UpdateMeeting", async (HttpContext c) =>
        {
            var model = await Body<MeetingUpdateModel>(c.Request);
            lock (store.Sync)
            {
                var meeting = store.Meetings.FirstOrDefault(x => x.ID == model?.MeetingID && x.UserID == store.ActingUser(c).ID);
                if (meeting != null)
                {
                    meeting.Notes = model.Notes;
                }
                return Json(meeting != null);
            }
        }).RequireAuthorization();

        app.MapPost("api/Calendar/DeleteMeeting", async (HttpContext c) =>
        {
            var model = await Body<MeetingDeleteModel>(c.Request);
            lock (store.Sync)
            {
                return Json(store.Meetings.RemoveAll(x => x.ID == model?.MeetingID && x.UserID == store.ActingUser(c).ID) > 0);
            }
        }).RequireAuthorization();

        #endregion

        #region api/Poll

        // Parents and pupils see the polls of the pupil's class, teachers those of their classes.
        app.MapPost("api/Poll/GetPollList", (HttpContext c, int pupilID) => PollList(store, c, pupilID)).RequireAuthorization();
        app.MapPost("api/Poll/GetPollPupilList", (HttpContext c, int pupilID) => PollList(store, c, pupilID)).RequireAuthorization();
        app.MapPost("api/Poll/GetPollTeacherList", (HttpContext c) => PollList(store, c, null)).RequireAuthorization();
        app.MapPost("api/Poll/SavePoll", (Delegate)((HttpContext c) => SavePoll(store, c))).RequireAuthorization();
        app.MapPost("api/Poll/SavePollPupil", (Delegate)((HttpContext c) => SavePoll(store, c))).RequireAuthorization();
        app.MapPost("api/Poll/SavePollTeacher", (Delegate)((HttpContext c) => SavePoll(store, c))).RequireAuthorization();

        // The user has opened the poll.
        app.MapPost("api/Poll/ChangeStatus", (HttpContext c, int pollId) =>
        {
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                var poll = store.Polls.FirstOrDefault(x => x.ID == pollId && (!x.UserTypes.Any() || x.UserTypes.Contains(user.UserType)));
                if (poll != null && !poll.ReceivedBy.Contains(user.ID))
                {
                    poll.ReceivedBy.Add(user.ID);
                }
                return Json(poll != null);
            }
        }).RequireAuthorization();

        #endregion

        #region api/UserTask

        // The user and the people it has given tasks to.
        app.MapGet("api/UserTask/GetUserTaskPersonList", (HttpContext c) =>
        {
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                var ids = new[] { user.ID }.Concat(store.UserTasks.Where(x => x.AuthorUserID == user.ID).Select(x => x.UserID)).Distinct();
                return Json(new UserTaskPersonListModel
                {
                    UserID = user.ID,
                    UserTaskPersons = ids.Select(id => new UserTaskPersonModel { UserID = id, FullName = store.FullName(store.FindUser(id)) }).ToList(),
                });
            }
        }).RequireAuthorization();

        // The open tasks of a person (completed ones leave the list).
        app.MapGet("api/UserTask/GetUserTaskList", (HttpContext c, string userID) =>
        {
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                return Json(new UserTaskListModel
                {
                    UserTasks = store.UserTasks.Where(x => x.UserID == userID && CanSee(x, user) && x.Status != MobileUserTaskStatus.Completed).Select(x => new UserTaskModel
                    {
                        ID = x.ID,
                        Name = x.Name,
                        Description = x.Description,
                        UserID = x.UserID,
                        UserFullName = store.FullName(store.FindUser(x.UserID)),
                        Date = Day(x.Day),
                        CreatedDate = x.CreatedDate,
                        Status = x.Status,
                        Priority = x.Priority,
                        UserTaskComments = x.Comments.Select(y => new UserTaskCommentModel { ID = y.ID, Text = y.Text, UserID = y.UserID, UserFullName = store.FullName(store.FindUser(y.UserID)), CreatedDate = y.CreatedDate }).ToList(),
                    }).ToList(),
                });
            }
        }).RequireAuthorization();

        app.MapPost("api/UserTask/ChangeStatus", async (HttpContext c) =>
        {
            var model = await Body<UserTaskChangeStatusModel>(c.Request);
            lock (store.Sync)
            {
                var task = store.UserTasks.FirstOrDefault(x => x.ID == model?.UserTaskID && CanSee(x, store.ActingUser(c)));
                if (task != null)
                {
                    task.Status = model.NewStatus;
                }
                return Json(task != null);
            }
        }).RequireAuthorization();

        app.MapPost("api/UserTask/AddComment", async (HttpContext c) =>
        {
            var model = await Body<UserTaskAddCommentModel>(c.Request);
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                var task = store.UserTasks.FirstOrDefault(x => x.ID == model?.UserTaskID && CanSee(x, user));
                if (task == null || string.IsNullOrWhiteSpace(model.Text))
                {
                    return Json(false);
                }
                task.Comments.Add(new UserTaskCommentRecord { ID = store.UserTasks.SelectMany(x => x.Comments).Select(x => x.ID).DefaultIfEmpty(0).Max() + 1, Text = model.Text, UserID = user.ID, CreatedDate = DateTime.Now });
                return Json(true);
            }
        }).RequireAuthorization();

        #endregion

        #region api/Library, api/LibraryResourceInfo

        app.MapGet("api/Library/GetSchoolBookList", () =>
        {
            lock (store.Sync)
            {
                return Json(new SchoolBookData { SchoolBookList = store.SchoolBooks, DisciplineList = store.BookDisciplines, GradeList = store.BookGrades });
            }
        }).RequireAuthorization();

        // The catalogue with the copies out and the ones the user should have returned.
        app.MapGet("api/LibraryResourceInfo/GetLibrary", (HttpContext c) =>
        {
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                return Json(new LibraryResourceInfoData
                {
                    LibraryResourceInfoList = store.LibraryResources.Select(x =>
                    {
                        var loans = store.Loans.Where(l => l.ResourceID == x.ID).ToList();
                        var model = Fill(new LibraryResourceInfoModel(), x);
                        model.LibraryCategoryID = x.CategoryID;
                        model.LibraryResourceTypeID = x.TypeID;
                        model.LibraryTagIDs = x.TagIDs;
                        model.Count = x.Count;
                        model.BorrowedCount = loans.Count(l => l.Status == LibraryResourceStatus.Borrowed);
                        model.AwaitingConfirmationCount = loans.Count(l => l.Status == LibraryResourceStatus.AwaitingConfirmation);
                        model.AvailableCount = x.Count - loans.Count;
                        model.Status = model.AvailableCount > 0 ? LibraryResourceStatus.Available : LibraryResourceStatus.Borrowed;
                        model.HaveToReturn = loans.Any(l => l.UserID == user.ID && Day(l.ReturnDay) < DateTime.Today);
                        return model;
                    }).ToList(),
                    LibraryCategoryList = store.LibraryCategories,
                    LibraryResourceTypeList = store.LibraryResourceTypes,
                    LibraryTagList = store.LibraryTags,
                });
            }
        }).RequireAuthorization();

        app.MapGet("api/LibraryResourceInfo/GetMyLibrary", (HttpContext c) =>
        {
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                return Json(new MyLibraryResourceInfoData
                {
                    LibraryResourceInfoList = store.Loans.Where(l => l.UserID == user.ID).Select(l =>
                    {
                        var model = Extend(store, new MyLibraryResourceInfoModel(), store.LibraryResources.First(x => x.ID == l.ResourceID), null);
                        model.Status = l.Status;
                        model.TakeDate = Day(l.TakeDay);
                        model.ReturnDate = Day(l.ReturnDay);
                        return model;
                    }).ToList(),
                });
            }
        }).RequireAuthorization();

        // A teacher sees every copy out, anyone else its own.
        app.MapGet("api/LibraryResourceInfo/GetBorrowedLibrary", (HttpContext c) =>
        {
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                return Json(new BorrowedLibraryResourceInfoData
                {
                    LibraryResourceInfoList = store.Loans.Where(l => user.UserType == UserGroupType.Teacher || l.UserID == user.ID).Select(l =>
                    {
                        var model = Extend(store, new BorrowedLibraryResourceInfoModel(), store.LibraryResources.First(x => x.ID == l.ResourceID), null);
                        model.Status = l.Status;
                        model.ReturnDate = Day(l.ReturnDay);
                        model.UserFullName = store.FullName(store.FindUser(l.UserID));
                        return model;
                    }).ToList(),
                });
            }
        }).RequireAuthorization();

        // One resource; a teacher also gets the pupils of its classes, to lend it to one of them.
        app.MapGet("api/LibraryResourceInfo/GetLibraryResourceInfo", (HttpContext c, int libraryResourceID) =>
        {
            lock (store.Sync)
            {
                var resource = store.LibraryResources.FirstOrDefault(x => x.ID == libraryResourceID);
                return resource == null ? Results.NotFound() : Json(Extend(store, new LibraryResourceInfoExtendModel(), resource, store.ActingUser(c)));
            }
        }).RequireAuthorization();

        // Taken for oneself it awaits the librarian's confirmation; lent by a teacher it is out at once.
        app.MapPost("api/LibraryResourceInfo/TakeLibraryResource", (HttpContext c, int id, string userID) =>
        {
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                var borrower = string.IsNullOrEmpty(userID) ? user : store.FindUser(userID);
                var resource = store.LibraryResources.FirstOrDefault(x => x.ID == id);
                if (resource == null || borrower == null)
                {
                    return Json(new ResultModel { ErrorMessage = "The resource or the reader is unknown." });
                }
                if (store.Loans.Count(l => l.ResourceID == id) >= resource.Count)
                {
                    return Json(new ResultModel { ErrorMessage = "No copy of this resource is available." });
                }
                if (store.Loans.Any(l => l.ResourceID == id && l.UserID == borrower.ID))
                {
                    return Json(new ResultModel { ErrorMessage = "This reader already has a copy." });
                }
                store.Loans.Add(new LoanRecord { ResourceID = id, UserID = borrower.ID, Status = borrower == user ? LibraryResourceStatus.AwaitingConfirmation : LibraryResourceStatus.Borrowed, TakeDay = 0, ReturnDay = resource.LoanDays });
                return Json(new ResultModel { Successful = true });
            }
        }).RequireAuthorization();

        app.MapPost("api/LibraryResourceInfo/ReturnLibraryResource", (HttpContext c, int id, string userID) =>
        {
            lock (store.Sync)
            {
                var borrowerID = string.IsNullOrEmpty(userID) ? store.ActingUser(c).ID : userID;
                return Json(store.Loans.RemoveAll(l => l.ResourceID == id && l.UserID == borrowerID) > 0
                    ? new ResultModel { Successful = true }
                    : new ResultModel { ErrorMessage = "This reader has no copy of this resource." });
            }
        }).RequireAuthorization();

        // The librarian confirms the oldest copy awaiting confirmation.
        app.MapPost("api/LibraryResourceInfo/ConfirmLibraryResource", (int id) =>
        {
            lock (store.Sync)
            {
                var loan = store.Loans.FirstOrDefault(l => l.ResourceID == id && l.Status == LibraryResourceStatus.AwaitingConfirmation);
                if (loan == null)
                {
                    return Json(new ResultModel { ErrorMessage = "No copy of this resource awaits confirmation." });
                }
                loan.Status = LibraryResourceStatus.Borrowed;
                return Json(new ResultModel { Successful = true });
            }
        }).RequireAuthorization();

        #endregion

        #region api/User/GetUserLoyaltyPoints

        app.MapGet("api/User/GetUserLoyaltyPoints", (HttpContext c) =>
        {
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                return Json(new UserLoyaltyModel
                {
                    BaseUrl = store.Loyalty.BaseUrl,
                    Terms = store.Loyalty.Terms,
                    UsageInfo = store.Loyalty.UsageInfo,
                    // Without the school's loyalty licence the points are not shown.
                    RequirePayment = !store.School.Licenses.Contains(LicenseType.Loyalty),
                    Points = store.Loyalty.Points.Where(x => x.UserID == user.ID).Select(x => new UserLoyaltyPointModel { Point = x.Point, Comment = x.Comment, Date = Day(x.Day), IsActive = x.IsActive }).ToList(),
                });
            }
        }).RequireAuthorization();

        #endregion
    }

    static DateTime Day(int offset) => DateTime.Today.AddDays(offset);

    static CalendarData CalendarData(Store store, UserRecord user, List<int> classIDs, CalendarStopDaysModel stopDays)
    {
        var list = store.CalendarEvents.Where(x => !x.ClassIDs.Any() || x.ClassIDs.Intersect(classIDs).Any())
            .Select(x => new CalendarModel { CalendarID = x.ID, Name = x.Name, Notes = x.Notes, Day = Day(x.Day), Type = x.Type, Color = x.Color })
            .Concat(store.Meetings.Where(x => x.UserID == user.ID || store.MeetingConfigurations.Any(m => m.ID == x.ConfigurationID && m.UserID == user.ID)).Select(x => MeetingModel(store, x, user)))
            .OrderBy(x => x.Day).ToList();
        var period = store.School.TimetablePeriod;
        return new CalendarData
        {
            CalendarList = list,
            StartDate = list.Select(x => x.Day).Append(period.Start).Min(),
            EndDate = list.Select(x => x.Day).Append(period.End).Max(),
            StatisticsStopDaysData = stopDays,
        };
    }

    /// <summary>
    /// A meeting as the calendar shows it: Meeting for the one who booked it (who may change or
    /// cancel it), OwnMeeting for the person met.
    /// </summary>
    static CalendarModel MeetingModel(Store store, MeetingRecord meeting, UserRecord user)
    {
        var configuration = store.MeetingConfigurations.First(x => x.ID == meeting.ConfigurationID);
        var booker = meeting.UserID == user.ID;
        return new CalendarModel
        {
            CalendarID = meeting.ID,
            Name = booker ? store.FullName(store.FindUser(configuration.UserID)) : store.FullName(store.FindUser(meeting.UserID)),
            MeetingName = configuration.Name,
            MeetingTime = $"{meeting.StartTime:hh\\:mm} - {meeting.EndTime:hh\\:mm}",
            Notes = meeting.Notes,
            VideoConferenceLink = configuration.VideoConferenceLink,
            Day = meeting.Day,
            Type = booker ? CalendarType.Meeting : CalendarType.OwnMeeting,
            Color = configuration.Color,
        };
    }

    static bool PollVisible(PollRecord poll, UserRecord user, List<int> classIDs) =>
        (!poll.ClassIDs.Any() || poll.ClassIDs.Intersect(classIDs).Any()) && (!poll.UserTypes.Any() || poll.UserTypes.Contains(user.UserType));

    static IResult PollList(Store store, HttpContext c, int? pupilID)
    {
        lock (store.Sync)
        {
            var user = store.ActingUser(c);
            var classIDs = pupilID == null ? store.ClassIDsOf(user) : store.PupilsOf(user).Where(x => x.ID == pupilID).Select(x => x.ClassID).ToList();
            return Json(new PollData
            {
                PollList = store.Polls.Where(x => PollVisible(x, user, classIDs)).Select(x => new PollModel
                {
                    PollID = x.ID,
                    PollName = x.Title,
                    CreatedDate = x.CreatedDate,
                    IsCompleted = x.CompletedBy.Contains(user.ID),
                    IsReceived = x.ReceivedBy.Contains(user.ID),
                    IsRequired = x.Required,
                    IsAnonymous = x.IsAnonymous,
                    QuestionList = x.Questions.Select(q =>
                    {
                        var answer = x.Answers.FirstOrDefault(a => a.UserID == user.ID && a.QuestionID == q.ID);
                        return new PollQuestionModel
                        {
                            QuestionID = q.ID,
                            Question = q.Question,
                            HasMultipleAnswers = q.HasMultipleAnswers,
                            HasCustomAnswer = q.HasCustomAnswer,
                            AnswerList = q.Answers,
                            SelectedAnswers = answer?.SelectedAnswers ?? new List<int>(),
                            SelectedCustomText = answer?.SelectedCustomText,
                        };
                    }).ToList(),
                }).ToList(),
            });
        }
    }

    /// <summary>
    /// Keeps the user's answers; the poll counts as completed once every question has an answer or a text.
    /// </summary>
    static async Task<IResult> SavePoll(Store store, HttpContext c)
    {
        var model = await Body<PollSaveModel>(c.Request);
        lock (store.Sync)
        {
            var user = store.ActingUser(c);
            var poll = store.Polls.FirstOrDefault(x => x.ID == model?.PollID && PollVisible(x, user, store.ClassIDsOf(user)));
            if (poll == null || model.QuestionList == null)
            {
                return Json(false);
            }
            foreach (var question in model.QuestionList.Where(q => poll.Questions.Any(x => x.ID == q.PollQuestionID)))
            {
                poll.Answers.RemoveAll(a => a.UserID == user.ID && a.QuestionID == question.PollQuestionID);
                poll.Answers.Add(new PollAnswerRecord { UserID = user.ID, PupilID = model.PupiID, QuestionID = question.PollQuestionID, SelectedAnswers = question.SelectedAnswers ?? new List<int>(), SelectedCustomText = question.SelectedCustomText });
            }
            var completed = poll.Questions.All(q => poll.Answers.Any(a => a.UserID == user.ID && a.QuestionID == q.ID && (a.SelectedAnswers.Any() || !string.IsNullOrEmpty(a.SelectedCustomText))));
            poll.CompletedBy.Remove(user.ID);
            if (completed)
            {
                poll.CompletedBy.Add(user.ID);
            }
            return Json(true);
        }
    }

    static bool CanSee(UserTaskRecord task, UserRecord user) => task.UserID == user.ID || task.AuthorUserID == user.ID;

    static T Fill<T>(T model, LibraryResourceRecord x) where T : LibraryResourceInfoBaseModel
    {
        model.ID = x.ID;
        model.Name = x.Name;
        model.Author = x.Author;
        model.Description = x.Description;
        model.Edition = x.Edition;
        model.Position = x.Position;
        model.Year = x.Year;
        model.PagesNumber = x.PagesNumber;
        return model;
    }

    static T Extend<T>(Store store, T model, LibraryResourceRecord x, UserRecord teacher) where T : LibraryResourceInfoExtendModel
    {
        Fill(model, x);
        model.LibraryCategory = store.LibraryCategories.FirstOrDefault(y => y.ID == x.CategoryID)?.Name;
        model.LibraryResourceType = store.LibraryResourceTypes.FirstOrDefault(y => y.ID == x.TypeID)?.Name;
        model.LibraryTags = store.LibraryTags.Where(y => x.TagIDs.Contains(y.ID)).Select(y => y.Name).ToList();
        if (teacher?.UserType == UserGroupType.Teacher)
        {
            model.ClassPupils = store.Classes.Where(y => store.ClassIDsOf(teacher).Contains(y.ID)).Select(y => new ClassPupilListUserModel
            {
                ClassID = y.ID,
                Name = y.Name,
                PupilList = store.Pupils.Where(p => p.ClassID == y.ID).Select(p => new PupilListUserModel { ID = p.ID, FullName = p.FullName, ClassID = y.ID, UserID = store.UserOfPerson(UserGroupType.Pupil, p.ID)?.ID }).ToList(),
            }).ToList();
        }
        return model;
    }
}

public class PollRecord
{
    public int ID { get; set; }
    public string Title { get; set; }
    /// <summary>
    /// Empty for all classes and all kinds of user.
    /// </summary>
    public List<int> ClassIDs { get; set; } = new();
    public List<UserGroupType> UserTypes { get; set; } = new();
    public bool Required { get; set; }
    public List<string> CompletedBy { get; set; } = new();
    public bool IsAnonymous { get; set; }
    public DateTime CreatedDate { get; set; }
    public List<PollQuestionRecord> Questions { get; set; } = new();
    public List<PollAnswerRecord> Answers { get; set; } = new();
    public List<string> ReceivedBy { get; set; } = new();
}

public class PollQuestionRecord
{
    public int ID { get; set; }
    public string Question { get; set; }
    public bool HasMultipleAnswers { get; set; }
    public bool HasCustomAnswer { get; set; }
    public List<PollAnswerModel> Answers { get; set; } = new();
}

public class PollAnswerRecord
{
    public string UserID { get; set; }
    public int PupilID { get; set; }
    public int QuestionID { get; set; }
    public List<int> SelectedAnswers { get; set; } = new();
    public string SelectedCustomText { get; set; }
}

/// <summary>
/// An event of the school calendar; Day is an offset from today.
/// </summary>
public class CalendarEventRecord
{
    public int ID { get; set; }
    public string Name { get; set; }
    public string Notes { get; set; }
    public int Day { get; set; }
    public CalendarType Type { get; set; }
    public string Color { get; set; }
    /// <summary>
    /// Empty for the whole school.
    /// </summary>
    public List<int> ClassIDs { get; set; } = new();
}

/// <summary>
/// The stop days a pupil may take and the ones taken (offsets from today).
/// </summary>
public class StopDaysRecord
{
    public int PupilID { get; set; }
    public int Amount { get; set; }
    public List<int> UsedDays { get; set; } = new();
}

/// <summary>
/// The times a person (UserID) can be met on the days listed (offsets from today).
/// </summary>
public class MeetingConfigurationRecord
{
    public int ID { get; set; }
    public string UserID { get; set; }
    public string Name { get; set; }
    public string Period { get; set; }
    public string Color { get; set; }
    public string VideoConferenceLink { get; set; }
    public List<int> Days { get; set; } = new();
    public List<MeetingTimeRecord> Times { get; set; } = new();
}

public class MeetingTimeRecord
{
    public TimeSpan Start { get; set; }
    public TimeSpan End { get; set; }
}

/// <summary>
/// A meeting booked by UserID at one of a configuration's times.
/// </summary>
public class MeetingRecord
{
    public int ID { get; set; }
    public int ConfigurationID { get; set; }
    public string UserID { get; set; }
    public DateTime Day { get; set; }
    public TimeSpan StartTime { get; set; }
    public TimeSpan EndTime { get; set; }
    public string Notes { get; set; }
}

/// <summary>
/// A task given to UserID by AuthorUserID; Day (its date) is an offset from today.
/// </summary>
public class UserTaskRecord
{
    public int ID { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string UserID { get; set; }
    public string AuthorUserID { get; set; }
    public int Day { get; set; }
    public DateTime CreatedDate { get; set; }
    public MobileUserTaskStatus Status { get; set; }
    public MobileUserTaskPriority Priority { get; set; }
    public List<UserTaskCommentRecord> Comments { get; set; } = new();
}

public class UserTaskCommentRecord
{
    public int ID { get; set; }
    public string Text { get; set; }
    public string UserID { get; set; }
    public DateTime CreatedDate { get; set; }
}

public class LibraryResourceRecord
{
    public int ID { get; set; }
    public string Name { get; set; }
    public string Author { get; set; }
    public string Description { get; set; }
    public string Edition { get; set; }
    public string Position { get; set; }
    public int? Year { get; set; }
    public int? PagesNumber { get; set; }
    public int? CategoryID { get; set; }
    public int TypeID { get; set; }
    public List<int> TagIDs { get; set; } = new();
    /// <summary>
    /// The copies the library holds and how many days a copy may be kept.
    /// </summary>
    public int Count { get; set; }
    public int LoanDays { get; set; } = 14;
}

/// <summary>
/// A copy out to UserID; TakeDay and ReturnDay are offsets from today.
/// </summary>
public class LoanRecord
{
    public int ResourceID { get; set; }
    public string UserID { get; set; }
    public LibraryResourceStatus Status { get; set; }
    public int TakeDay { get; set; }
    public int ReturnDay { get; set; }
}

public class LoyaltyRecord
{
    public string BaseUrl { get; set; }
    public string Terms { get; set; }
    public string UsageInfo { get; set; }
    public List<LoyaltyPointRecord> Points { get; set; } = new();
}

/// <summary>
/// Points given to UserID; Day is an offset from today.
/// </summary>
public class LoyaltyPointRecord
{
    public string UserID { get; set; }
    public int Point { get; set; }
    public string Comment { get; set; }
    public int Day { get; set; }
    public bool IsActive { get; set; }
}
