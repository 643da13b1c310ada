// Stand-in for the school web API the app calls: profile, settings, anonymous messages and home widgets.
// The records below are this area's part of the server's data (Store), read from seed.json and
// seed.profile.json; Map adds the area's endpoints.
using Newtonsoft.Json;
using SchoolApp.Shared.Helpers;
using SchoolApp.Shared.Models;
using static SchoolServer.Api;

namespace SchoolServer;

public partial class Store
{
    public ProfileSettingsRecord ProfileSettings { get; set; } = new();
    public List<OSNotificationRecord> OSNotifications { get; set; } = new();
    public List<SimpleModel> ParentNotificationTexts { get; set; } = new();
    public List<ParentNotificationRecord> ParentNotifications { get; set; } = new();
    public List<AnonymousMessageRecord> AnonymousMessages { get; set; } = new();
    public List<LibraryCodeRecord> LibraryCodes { get; set; } = new();
    /// <summary>
    /// The photos saved from the app, by "user:{ID}" or "pupil:{ID}".
    /// </summary>
    public Dictionary<string, FileStorageModel> Photos { get; set; } = new();
}

public static class ProfileApi
{
    public static void Map(WebApplication app, Store store)
    {
        #region api/Teacher

        app.MapGet("api/Teacher/GetProfileByUser", (HttpContext c) =>
        {
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                var teacher = user.UserType == UserGroupType.Teacher ? store.FindPerson(UserGroupType.Teacher, user.PersonID) : null;
                if (teacher == null)
                {
                    return Results.StatusCode(403);
                }
                // The teacher's own data, as text rows (type 0).
                var rows = new[] { ("Disciplines", string.Join(", ", teacher.Disciplines)), ("E-mail", user.Email), ("Phone", teacher.Phone ?? user.Phone) };
                return Json(new TeacherProfileModel
                {
                    TeacherID = teacher.ID,
                    TeacherFullName = teacher.FullName,
                    CustomData = rows.Select(x => new TeacherCustomDataModel { Name = x.Item1, Value = x.Item2 }).ToList(),
                });
            }
        }).RequireAuthorization();

        #endregion

        #region api/User

        app.MapPost("api/User/UpdateUser", async (HttpContext c) =>
        {
            var model = await Body<UserUpdateModel>(c.Request);
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                // Only the acting account changes itself; an e-mail must be free, a password not empty.
                if (model == null || model.ID != user.ID
                    || (model.EmailChanged && (string.IsNullOrWhiteSpace(model.Email) || store.FindUserByEmail(model.Email) is { } other && other != user))
                    || (model.PasswordChanged && string.IsNullOrEmpty(model.Password)))
                {
                    return Json(false);
                }
                if (model.EmailChanged)
                {
                    user.Email = model.Email.Trim();
                }
                if (model.PasswordChanged)
                {
                    user.Password = model.Password;
                }
                if (model.NotificationChanged)
                {
                    user.Notifications = model.Notifications ?? new List<PushNotificationType>();
                }
                if (model.SendEmailChanged)
                {
                    user.SendEmail = model.SendEmail;
                }
                return Json(true);
            }
        }).RequireAuthorization();

        app.MapPost("api/User/UpdateUserPhoto", async (HttpContext c) =>
        {
            var model = await Body<UserPhotoUpdateModel>(c.Request);
            lock (store.Sync)
            {
                // The user's own photo, or (UserType Pupil) the photo of one of the user's pupils.
                var user = store.ActingUser(c);
                var key = model?.UserType == UserGroupType.Pupil && user.UserType != UserGroupType.Pupil
                    ? (store.PupilsOf(user).Any(x => x.ID == model.ItemID) ? "pupil:" + model.ItemID : null)
                    : (model?.UserID == user.ID ? (user.UserType == UserGroupType.Pupil ? "pupil:" + user.PersonID : "user:" + user.ID) : null);
                if (key == null || string.IsNullOrEmpty(model.Photo?.StorageURL))
                {
                    return Json(false);
                }
                store.Photos[key] = model.Photo;
                return Json(true);
            }
        }).RequireAuthorization();

        // The notifications sent to the user's phone, newest first, 20 at a time; LastID asks for
        // the ones before it.
        IResult NotificationMessages(HttpContext c, int? lastID)
        {
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                return Json(store.OSNotifications.Where(x => x.UserID == user.ID && (lastID == null || x.ID < lastID)).OrderByDescending(x => x.ID).Take(20)
                    .Select(x => new NotificationMessageModel { ID = x.ID, Title = x.Title, Message = x.Message, Date = x.Date }).ToList());
            }
        }

        app.MapGet("api/User/GetOSNotificationMessages", (HttpContext c) => NotificationMessages(c, null)).RequireAuthorization();
        app.MapGet("api/User/GetAdditionalOSNotificationMessages", (HttpContext c, int lastID) => NotificationMessages(c, lastID)).RequireAuthorization();

        #endregion

        #region api/Scan

        app.MapGet("api/Scan/VerifyQRCode", (HttpContext c, string qrCodeText) =>
        {
            lock (store.Sync)
            {
                // A code printed on a library item names the item; what scanning it does follows from
                // its copies out: a reader takes it or returns its own copy, a teacher confirms a
                // copy taken or takes back the copy out.
                var user = store.ActingUser(c);
                var resource = store.LibraryResources.FirstOrDefault(x => x.ID == store.LibraryCodes.FirstOrDefault(l => l.Code == qrCodeText?.Trim())?.ResourceID);
                var loans = store.Loans.Where(x => x.ResourceID == resource?.ID).OrderBy(x => x.Status != LibraryResourceStatus.AwaitingConfirmation).ToList();
                if (resource == null || (user.UserType == UserGroupType.Teacher && !loans.Any()))
                {
                    return Json(new QRCodeResult { ErrorMessage = resource == null ? "This QR code is not one of the school library's." : "No copy of this item is out." });
                }
                if (user.UserType == UserGroupType.Teacher)
                {
                    var loan = loans.First();
                    return Json(loan.Status == LibraryResourceStatus.AwaitingConfirmation
                        ? new QRCodeResult { ID = resource.ID, QRCodeReturnAction = QRCodeReturnAction.BorrowedResourcesConfirm }
                        : new QRCodeResult { ID = resource.ID, QRCodeReturnAction = QRCodeReturnAction.BorrowedResourcesReturn, Parameter = loan.UserID });
                }
                return Json(new QRCodeResult { ID = resource.ID, QRCodeReturnAction = loans.Any(x => x.UserID == user.ID) ? QRCodeReturnAction.MyLibraryReturn : QRCodeReturnAction.MyLibraryTake });
            }
        }).RequireAuthorization();

        #endregion

        #region api/UserMessage (anonymous messages, parents' notifications), api/Parent

        app.MapPost("api/UserMessage/SendAnonymousMessage", async (HttpContext c) =>
        {
            var model = await Body<AnonymousMessageModel>(c.Request);
            var address = c.Connection.RemoteIpAddress?.ToString();
            lock (store.Sync)
            {
                if (string.IsNullOrWhiteSpace(model?.Title) || string.IsNullOrWhiteSpace(model.Message))
                {
                    return Results.BadRequest();
                }
                // One address sends a limited number a day; the sender is not kept, only the address.
                if (store.AnonymousMessages.Count(x => x.Address == address && x.Sent > DateTime.UtcNow.AddDays(-1)) >= store.ProfileSettings.AnonymousMessagesPerDay)
                {
                    return Json(new SendAnonymousMessageResultModel { IsOkIPAddress = false });
                }
                var message = new AnonymousMessageRecord { Code = Guid.NewGuid().ToString("N").Substring(0, 10).ToUpperInvariant(), Title = model.Title.Trim(), Message = model.Message.Trim(), Files = model.Files ?? new(), Address = address, Sent = DateTime.UtcNow };
                store.AnonymousMessages.Add(message);
                return Json(new SendAnonymousMessageResultModel { Code = message.Code, IsOkIPAddress = true });
            }
        }).RequireAuthorization();

        app.MapPost("api/UserMessage/TrackAnonymousMessage", async (HttpContext c) =>
        {
            var model = await Body<TrackAnonymousMessageModel>(c.Request);
            lock (store.Sync)
            {
                var message = store.AnonymousMessages.FirstOrDefault(x => string.Equals(x.Code, model?.Code?.Trim(), StringComparison.OrdinalIgnoreCase));
                return Json(new TrackAnonymousMessageResultModel
                {
                    IsCodeValid = message != null,
                    AnonymousMessage = message == null ? null : new AnonymousMessageModel { Title = message.Title, Message = message.Message, Files = message.Files, Answer = message.Answer, AnswerTime = message.AnswerTime },
                });
            }
        }).RequireAuthorization();

        // The notifications a user sees: a parent the ones it sent, a teacher the ones about the
        // pupils of its classes; newest first.
        List<ParentNotificationRecord> NotificationsFor(UserRecord user)
        {
            var pupilIDs = store.PupilsOf(user).Select(x => x.ID).ToList();
            return store.ParentNotifications.Where(x => user.UserType == UserGroupType.Parent ? x.UserID == user.ID : pupilIDs.Contains(x.PupilID)).OrderByDescending(x => x.Time).ToList();
        }

        app.MapGet("api/Parent/GetParentNotifications", (HttpContext c) =>
        {
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                var last = NotificationsFor(user).FirstOrDefault();
                return Json(new ParentNotificationModel
                {
                    LastNotification = last == null ? null : new ParentNotificationInfoModel { ParentFullName = store.FullName(store.FindUser(last.UserID)), Notification = last.Text, Time = last.Time.ToString("HH:mm") },
                    // A parent may send each of the school's texts about each of its children.
                    Notifications = user.UserType != UserGroupType.Parent ? new() : store.PupilsOf(user).SelectMany(p => store.ParentNotificationTexts.Select(t =>
                        new NotificationInfoModel { NotificationID = t.ID, NotifierID = p.ID, Type = NotificationDataType.ParentNotificationCall, Text = $"{t.Name}: {p.FullName}" })).ToList(),
                });
            }
        }).RequireAuthorization();

        app.MapPost("api/UserMessage/SendNotification", async (HttpContext c) =>
        {
            var model = await Body<SendNotificationModel>(c.Request);
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                var pupil = user.UserType == UserGroupType.Parent ? store.PupilsOf(user).FirstOrDefault(x => x.ID == model?.NotifierID) : null;
                if (pupil == null || !store.ParentNotificationTexts.Any(x => x.ID == model.NotificationID))
                {
                    return Json(false);
                }
                store.ParentNotifications.Add(new ParentNotificationRecord { ID = store.ParentNotifications.Select(x => x.ID).DefaultIfEmpty().Max() + 1, UserID = user.ID, PupilID = pupil.ID, Text = model.Text, Time = DateTime.Now });
                return Json(true);
            }
        }).RequireAuthorization();

        app.MapGet("api/UserMessage/GetLatestNotifications", (HttpContext c) =>
        {
            lock (store.Sync)
            {
                return Json(NotificationsFor(store.ActingUser(c)).Take(20).Select(x => new NotificationModel
                {
                    ID = x.ID,
                    IsApproved = x.IsApproved,
                    Text = x.Text,
                    Time = x.Time,
                    ParentFullName = store.FullName(store.FindUser(x.UserID)),
                    PupilFullName = store.FindPerson(UserGroupType.Pupil, x.PupilID)?.FullName,
                }).ToList());
            }
        }).RequireAuthorization();

        app.MapPost("api/UserMessage/SendParentNotificationCallApproval", async (HttpContext c) =>
        {
            var model = await Body<ParentNotificationCallApprovalModel>(c.Request);
            lock (store.Sync)
            {
                // The school (a teacher of the pupil's class) confirms it has seen the notification.
                var user = store.ActingUser(c);
                var notification = user.UserType == UserGroupType.Parent ? null : NotificationsFor(user).FirstOrDefault(x => x.ID == model?.LogUserID);
                if (notification == null)
                {
                    return Json(false);
                }
                notification.IsApproved = true;
                return Json(true);
            }
        }).RequireAuthorization();

        #endregion

        #region api/PupilPayment, api/PupilPayment2 (the home page's balance)

        // What the acting user's pupils paid less what they were charged, by payment account.
        decimal Balance(HttpContext c, int? balanceID)
        {
            var pupilIDs = store.PupilsOf(store.ActingUser(c)).Select(x => x.ID).ToList();
            return store.PupilPayments.Where(x => pupilIDs.Contains(x.PupilID) && (balanceID == null || x.BalanceID == balanceID)).Sum(x => (x.PaidAmount ?? 0) - x.Amount);
        }

        app.MapGet("api/PupilPayment/GetPupilPaymentBalance", (HttpContext c) =>
        {
            lock (store.Sync)
            {
                return Json(new PupilPaymentBalanceData { Currency = store.MealSettings.Currency, Balance = Balance(c, null) });
            }
        }).RequireAuthorization();

        app.MapGet("api/PupilPayment2/GetPupilPaymentBalance", (HttpContext c) =>
        {
            lock (store.Sync)
            {
                return Json(new PupilPayment2BalanceData
                {
                    Currency = store.MealSettings.Currency,
                    Balances = store.PaymentBalances.Select(x => new PupilPaymentBalanceSimpleModel { Name = x.Name, Balance = Balance(c, x.ID) }).ToList(),
                });
            }
        }).RequireAuthorization();

        #endregion
    }
}

public class ProfileSettingsRecord
{
    public int AnonymousMessagesPerDay { get; set; }
}

/// <summary>
/// A notification sent to a user's phone.
/// </summary>
public class OSNotificationRecord
{
    public int ID { get; set; }
    public string UserID { get; set; }
    public string Title { get; set; }
    public string Message { get; set; }
    public DateTime Date { get; set; }
}

/// <summary>
/// A notification a parent sent the school about one of its children (for example, that it is
/// waiting at the gate).
/// </summary>
public class ParentNotificationRecord
{
    public int ID { get; set; }
    public string UserID { get; set; }
    public int PupilID { get; set; }
    public string Text { get; set; }
    public DateTime Time { get; set; }
    public bool IsApproved { get; set; }
}

public class AnonymousMessageRecord
{
    public string Code { get; set; }
    public string Title { get; set; }
    public string Message { get; set; }
    public List<FileStorageModel> Files { get; set; } = new();
    public string Answer { get; set; }
    public DateTime? AnswerTime { get; set; }
    public string Address { get; set; }
    public DateTime Sent { get; set; }
}

/// <summary>
/// The QR code printed on a library item.
/// </summary>
public class LibraryCodeRecord
{
    public string Code { get; set; }
    public int ResourceID { get; set; }
}
