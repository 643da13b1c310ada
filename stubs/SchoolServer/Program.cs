// Stand-in for the school web API the app calls (https://portal.example in RestServiceClient).
// An ASP.NET Core minimal API on 127.0.0.1, on the port given as the first argument:
//     dotnet run --project stubs/SchoolServer -- 5080
// It answers the endpoints the app's RestService classes call, in their wire format: GET and
// POST-as-params carry the fields in the query string, POST carries a JSON body; every answer is
// JSON written with Newtonsoft (PascalCase names, enums as numbers), the type the client reads into
// ExchangeResult<T>. Sign-in sets the cookie ".AspNetCore.Identity.Application"; the endpoints
// that need a user answer 401 without it. The data lives in memory (Store.cs, seed.json).
using System.Net;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Xml.Linq;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.DataProtection.KeyManagement;
using Microsoft.AspNetCore.DataProtection.Repositories;
using Newtonsoft.Json;
using SchoolApp.Shared.Models;
using SchoolServer;
using static SchoolServer.Api;

// Parses the port (exiting with 2 when it is missing or not a number), loads the store from
// seed.json or the given path, and serves it only on the loopback address with cookie
// authentication. Every handler that reads or changes the store does so inside lock (store.Sync),
// and so does the cookie check that rejects users no longer in the store. SignIn writes the
// signed-in ID, the acting account ID and an optional location into the cookie's claims.
// SignedInUser, ActingUser and SessionLocation read those claims back, so the endpoints marked
// RequireAuthorization work only after a successful SignIn. The area classes add their routes on
// the same app and store before Run starts serving.
if (args.Length < 1 || !int.TryParse(args[0], out var port))
{
    Console.Error.WriteLine("usage: SchoolServer <port> [seed.json]");
    return 2;
}

var seedPath = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "seed.json");
var store = Store.Load(seedPath);

var builder = WebApplication.CreateBuilder();
builder.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, port));
builder.Logging.SetMinimumLevel(LogLevel.Warning);
// The keys that sign the cookie are kept in memory, like the data: a restarted server forgets
// both (and does not warn that they are unencrypted).
builder.Services.Configure<KeyManagementOptions>(o => o.XmlRepository = new MemoryKeyRepository());
builder.Logging.AddFilter("Microsoft.AspNetCore.DataProtection", LogLevel.Error);
builder.Services.AddAuthorization();
builder.Services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme)
    .AddCookie(o =>
    {
        o.Cookie.Name = ".AspNetCore.Identity.Application";
        o.ExpireTimeSpan = TimeSpan.FromDays(30);
        o.SlidingExpiration = true;
        // An API answers 401/403 instead of redirecting to a sign-in page.
        o.Events.OnRedirectToLogin = c => { c.Response.StatusCode = 401; return Task.CompletedTask; };
        o.Events.OnRedirectToAccessDenied = c => { c.Response.StatusCode = 403; return Task.CompletedTask; };
        // A cookie of an account deleted since (DeactivateUser) no longer signs in.
        o.Events.OnValidatePrincipal = c =>
        {
            lock (store.Sync)
            {
                if (store.FindUser(c.Principal.FindFirstValue(ClaimTypes.NameIdentifier)) == null)
                {
                    c.RejectPrincipal();
                }
            }
            return Task.CompletedTask;
        };
    });

var app = builder.Build();
app.UseAuthentication();
app.UseAuthorization();

#region Helpers

// The account signed in (its credentials are the stored ones) and the account it acts as (a linked
// account chosen in ConnectUsersPage, otherwise itself).
UserRecord SignedInUser(HttpContext c) => store.SignedInUser(c);
UserRecord ActingUser(HttpContext c) => store.ActingUser(c);
int? SessionLocation(HttpContext c) => int.TryParse(c.User.FindFirstValue("location"), out var id) ? id : null;

string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();

ApiResult<SignInResponse> SignInFailed(string message) =>
    new ApiResult<SignInResponse> { Result = new SignInResponse { Success = false, Message = message } };

SchoolDataModel SchoolData(SchoolRecord school) => new SchoolDataModel
{
    SchoolID = school.ID,
    Name = school.Name,
    HasExternalLogin = school.HasExternalLogin,
    AppStyle = school.AppStyle,
};

UserModel UserData(UserRecord user, int? locationID)
{
    var person = store.FindPerson(user.UserType, user.PersonID);
    var role = store.Roles.FirstOrDefault(x => x.UserType == user.UserType);
    return new UserModel
    {
        ID = user.ID,
        PersonCode = person?.PersonCode,
        FullName = store.FullName(user),
        Email = user.Email,
        Code = user.Code,
        UserGroupId = (int)user.UserType,
        UserRights = role?.Rights ?? new List<Right>(),
        UserType = user.UserType,
        SchoolSettings = store.School.SchoolSettings,
        Notifications = user.Notifications,
        SendEmail = user.SendEmail,
        Locations = store.School.Locations,
        LocationID = locationID ?? user.LocationID,
        AppModel = role?.AppModel,
        Photo = store.Photos.GetValueOrDefault(user.UserType == UserGroupType.Pupil ? "pupil:" + user.PersonID : "user:" + user.ID),
    };
}

#endregion

#region api/Init

app.MapGet("api/Init/Availability", () => Json(true));

app.MapPost("api/Init/Initialize", (string culture) =>
{
    lock (store.Sync)
    {
        return Json(!string.IsNullOrEmpty(culture) && store.School.Locales.Contains(culture));
    }
});

#endregion

#region api/App

app.MapGet("api/App/GetSchools", () =>
{
    lock (store.Sync)
    {
        return Json(new List<SchoolModel> { new SchoolModel { SchoolID = store.School.ID, Name = store.School.Name, Region = store.School.Region } });
    }
});

app.MapGet("api/App/GetSchoolData", (int schoolID) =>
{
    lock (store.Sync)
    {
        return schoolID == store.School.ID ? Json(SchoolData(store.School)) : Results.NotFound();
    }
});

app.MapGet("api/App/GetAppData", (int appID, int schoolID) =>
{
    lock (store.Sync)
    {
        return appID == store.AppID && schoolID == store.School.ID ? Json(SchoolData(store.School)) : Results.NotFound();
    }
});

#endregion

#region api/Security

app.MapPost("api/Security/SignIn", async (HttpContext c) =>
{
    var model = await Body<UserSignInModel>(c.Request);
    var login = model?.LoginModel;
    if (login == null || string.IsNullOrWhiteSpace(login.Identifier) || string.IsNullOrEmpty(login.Token))
    {
        return Json(SignInFailed("Enter the e-mail and the password."));
    }

    ClaimsPrincipal principal;
    string userId;
    lock (store.Sync)
    {
        var identifier = login.Identifier.Trim();
        UserRecord user;
        if (login.LoginType == LoginType.External)
        {
            user = store.FindUserByEmail(identifier);
            if (user == null || !user.ExternalLogins.Any(x => string.Equals(x.Provider, login.LoginProvider, StringComparison.OrdinalIgnoreCase) && x.Key == login.Token))
            {
                return Json(SignInFailed($"No account is linked with this {login.LoginProvider} sign-in."));
            }
        }
        else
        {
            user = store.Users.FirstOrDefault(x => (string.Equals(x.Email, identifier, StringComparison.OrdinalIgnoreCase) || x.Phone == identifier) && x.Password == login.Token);
            if (user == null)
            {
                return Json(SignInFailed("The e-mail or the password is incorrect."));
            }
        }

        var acting = user;
        if (login.LoginType == LoginType.ManualConnect)
        {
            acting = store.ConnectedUsers(user).FirstOrDefault(x => x.ID == login.ConnectUserId);
            if (acting == null)
            {
                return Json(SignInFailed("This account is not connected with yours."));
            }
        }

        var locationID = model.LocationID ?? user.LocationID;
        if (locationID != null && !store.School.Locations.Any(x => x.ID == locationID))
        {
            return Json(SignInFailed("This location is not one of the school's."));
        }
        if (model.LocationID != null)
        {
            user.LocationID = model.LocationID;
        }

        // The device is kept so that SignOutOS can unregister it.
        if (!string.IsNullOrEmpty(model.OSDeviceId))
        {
            user.Devices.RemoveAll(x => x.OSDeviceId == model.OSDeviceId);
            user.Devices.Add(new DeviceRecord { OSDeviceId = model.OSDeviceId, Platform = model.Platform, AppVersion = model.AppVersion, Locale = model.Locale, SignedInAt = DateTime.UtcNow });
        }

        var claims = new List<Claim> { new Claim(ClaimTypes.NameIdentifier, user.ID), new Claim("acting", acting.ID) };
        if (locationID != null)
        {
            claims.Add(new Claim("location", locationID.ToString()));
        }
        principal = new ClaimsPrincipal(new ClaimsIdentity(claims, CookieAuthenticationDefaults.AuthenticationScheme));
        userId = user.ID;
    }

    await c.SignInAsync(CookieAuthenticationDefaults.AuthenticationScheme, principal, new AuthenticationProperties { IsPersistent = true });
    return Json(new ApiResult<SignInResponse> { Result = new SignInResponse { Success = true, UserId = userId } });
});

app.MapPost("api/Security/SignOutOS", async (HttpContext c, string registerDeviceID) =>
{
    lock (store.Sync)
    {
        // Without a device ID the device stays registered (a switch to a linked account).
        if (!string.IsNullOrEmpty(registerDeviceID))
        {
            SignedInUser(c)?.Devices.RemoveAll(x => x.OSDeviceId == registerDeviceID);
        }
    }
    await c.SignOutAsync(CookieAuthenticationDefaults.AuthenticationScheme);
    return Json(true);
}).RequireAuthorization();

app.MapPost("api/Security/DeactivateUser", async (HttpContext c) =>
{
    lock (store.Sync)
    {
        // The signed-in account is deleted; its registration code can be used again.
        var user = SignedInUser(c);
        store.Users.Remove(user);
        foreach (var code in store.Codes.Where(x => x.UsedByUserID == user.ID))
        {
            code.UsedByUserID = null;
        }
    }
    await c.SignOutAsync(CookieAuthenticationDefaults.AuthenticationScheme);
    return Json(true);
}).RequireAuthorization();

app.MapPost("api/Security/VerifyUser", async (HttpContext c) =>
{
    var model = await Body<VerifyUserRequestModel>(c.Request);
    lock (store.Sync)
    {
        var code = store.Codes.FirstOrDefault(x => string.Equals(x.Code, model?.Code?.Trim(), StringComparison.OrdinalIgnoreCase));
        if (code == null || code.UsedByUserID != null || model.AppID != store.AppID)
        {
            return Json(new VerifyUserResultModel { UserStatus = UserStatus.CodeNotFound });
        }

        var duplicate = store.FindUserByEmail(model.Email);
        if (duplicate != null)
        {
            return Json(new VerifyUserResultModel { UserStatus = UserStatus.EmailExists, DuplicateUserType = duplicate.UserType, DuplicateUserName = store.FullName(duplicate) });
        }

        return Json(new VerifyUserResultModel { UserStatus = UserStatus.OK });
    }
});

app.MapPost("api/Security/CreateUserWithSecurity", async (HttpContext c) =>
{
    var model = await Body<UserSaveModel>(c.Request);
    var login = model?.UserLoginModel;
    if (login == null || model.UserModel == null)
    {
        return Json(new ApiResult<UserSaveResult> { ContainErrors = true, Message = "The account data is missing." });
    }

    lock (store.Sync)
    {
        var email = (model.UserModel.Email ?? login.Identifier)?.Trim();
        UserSaveResult result;
        if (login.LoginType == LoginType.External)
        {
            // A Google, Microsoft or Apple sign-in (one the sign-in service gave out) joins the
            // account with the same e-mail.
            var user = store.FindUserByEmail(email);
            var issued = store.ExternalAccounts.Any(x => string.Equals(x.Scheme, login.LoginProvider, StringComparison.OrdinalIgnoreCase) && string.Equals(x.Email, email, StringComparison.OrdinalIgnoreCase) && x.Key == login.Token);
            if (user == null)
            {
                result = new UserSaveResult { Status = UserSaveResultStatus.EmailNotFound };
            }
            else if (!issued || user.ExternalLogins.Any(x => string.Equals(x.Provider, login.LoginProvider, StringComparison.OrdinalIgnoreCase) && x.Key != login.Token))
            {
                result = new UserSaveResult { UserId = user.ID, Status = UserSaveResultStatus.NotOk };
            }
            else
            {
                if (!user.ExternalLogins.Any(x => string.Equals(x.Provider, login.LoginProvider, StringComparison.OrdinalIgnoreCase)))
                {
                    user.ExternalLogins.Add(new ExternalLoginRecord { Provider = login.LoginProvider, Key = login.Token });
                }
                result = new UserSaveResult { UserId = user.ID, Status = UserSaveResultStatus.Ok };
            }
        }
        else
        {
            // A new account from a registration code, with the e-mail and password typed in.
            var code = store.Codes.FirstOrDefault(x => string.Equals(x.Code, model.UserModel.Code?.Trim(), StringComparison.OrdinalIgnoreCase));
            if (string.IsNullOrEmpty(login.Token))
            {
                return Json(new ApiResult<UserSaveResult> { ContainErrors = true, Message = "Enter a password." });
            }
            if (code == null || code.UsedByUserID != null || string.IsNullOrEmpty(email) || store.FindUserByEmail(email) != null)
            {
                result = new UserSaveResult { Status = UserSaveResultStatus.EmailOrCodeNotFound };
            }
            else
            {
                var user = new UserRecord
                {
                    ID = Guid.NewGuid().ToString(),
                    Email = email,
                    Password = login.Token,
                    UserType = code.UserType,
                    PersonID = code.PersonID,
                    Code = code.Code,
                    ConnectCode = NewToken().Substring(0, 8).ToUpperInvariant(),
                    SendEmail = true,
                    Notifications = Enum.GetValues<PushNotificationType>().ToList(),
                    LocationID = store.School.Locations.FirstOrDefault()?.ID,
                };
                store.Users.Add(user);
                code.UsedByUserID = user.ID;
                result = new UserSaveResult { UserId = user.ID, Status = UserSaveResultStatus.Ok };
            }
        }

        return Json(new ApiResult<UserSaveResult> { Result = result });
    }
});

app.MapPost("api/Security/ForgotPassword", async (HttpContext c) =>
{
    var model = await Body<ForgotPasswordRequestModel>(c.Request);
    lock (store.Sync)
    {
        var user = store.FindUserByEmail(model?.Email);
        var found = user != null && (model.SchoolID == 0 || model.SchoolID == store.School.ID);
        if (found)
        {
            // The reset mail is not sent anywhere: the request is kept and written to the log.
            var reset = new PasswordResetRecord { Email = user.Email, Token = NewToken(), RequestedAt = DateTime.UtcNow };
            store.PasswordResets.Add(reset);
            Console.WriteLine($"password reset asked for {reset.Email}: token {reset.Token}");
        }
        return Json(new ForgotPasswordResultModel { Result = found });
    }
});

#endregion

#region api/Auth (the Google, Microsoft and Apple sign-in the app opens in WebAuthenticator)

app.MapGet("api/Auth/{scheme}", (string scheme, string email) =>
{
    lock (store.Sync)
    {
        var account = store.ExternalAccounts.FirstOrDefault(x => string.Equals(x.Scheme, scheme, StringComparison.OrdinalIgnoreCase) && string.Equals(x.Email, email, StringComparison.OrdinalIgnoreCase));
        if (account == null)
        {
            return Results.NotFound();
        }
        // Back to the app's callback with the properties AccountManager.ExternalLoginUser reads.
        return Results.Redirect($"exampleapp://#email={Uri.EscapeDataString(account.Email)}&name_identifier={Uri.EscapeDataString(account.Key)}");
    }
});

#endregion

#region api/User

app.MapPost("api/User/GetUserData", async (HttpContext c) =>
{
    var model = await Body<UserDataRequest>(c.Request);
    lock (store.Sync)
    {
        var user = SignedInUser(c);
        var acting = ActingUser(c);
        var requested = string.IsNullOrEmpty(model?.UserID) ? acting : store.FindUser(model.UserID);
        if (requested == null || (requested != user && requested != acting))
        {
            return Results.StatusCode(403);
        }
        return Json(UserData(requested, SessionLocation(c)));
    }
}).RequireAuthorization();

app.MapGet("api/User/GetConnectUsers", (HttpContext c) =>
{
    lock (store.Sync)
    {
        var acting = ActingUser(c);
        return Json(new ConnectUsersModel
        {
            Code = acting.ConnectCode,
            ConnectUsers = store.ConnectedUsers(acting).Select(x => new ConnectUserModel { UserID = x.ID, Name = store.FullName(x), SchoolID = store.School.ID, SchoolName = store.School.Name }).ToList(),
        });
    }
}).RequireAuthorization();

app.MapGet("api/User/ConnectUser", (HttpContext c, string code) =>
{
    lock (store.Sync)
    {
        var acting = ActingUser(c);
        if (string.IsNullOrWhiteSpace(code))
        {
            return Json(new ResultModel { Successful = false, ErrorMessage = "Enter the code of the account to connect." });
        }

        var other = store.Users.FirstOrDefault(x => string.Equals(x.ConnectCode, code.Trim(), StringComparison.OrdinalIgnoreCase));
        if (other == null)
        {
            return Json(new ResultModel { Successful = false, ErrorMessage = "No account has this code." });
        }
        if (store.ConnectedUsers(acting).Contains(other))
        {
            return Json(new ResultModel { Successful = false, ErrorMessage = "This account is already connected." });
        }

        // The two groups of linked accounts become one.
        var group = acting.ConnectGroup ?? other.ConnectGroup ?? Guid.NewGuid().ToString();
        foreach (var linked in store.ConnectedUsers(acting).Concat(store.ConnectedUsers(other)).ToList())
        {
            linked.ConnectGroup = group;
        }
        return Json(new ResultModel { Successful = true });
    }
}).RequireAuthorization();

#endregion

#region api/General

app.MapPost("api/General/GetUserGeneralInfo", (HttpContext c, bool fetchDayLimits) =>
{
    lock (store.Sync)
    {
        var user = ActingUser(c);
        var classIDs = store.ClassIDsOf(user);
        var pupilIDs = store.PupilsOf(user).Select(x => x.ID).ToList();
        var school = store.School;
        var polls = store.Polls.Where(x => (!x.ClassIDs.Any() || x.ClassIDs.Intersect(classIDs).Any()) && (!x.UserTypes.Any() || x.UserTypes.Contains(user.UserType)) && !x.CompletedBy.Contains(user.ID)).ToList();

        return Json(new UserGeneralInfoModel
        {
            // What the user's lists show and the user has not read: the news of the user's classes
            // meant for the user's kind of user (and the user's own), messages and posts not removed,
            // class wall posts once published.
            NumberOfUnreadNews = store.News.Count(x => !x.ReadBy.Contains(user.ID) && (x.FromUserID == user.ID
                || (!x.ClassIDs.Any() || x.ClassIDs.Intersect(classIDs).Any())
                && (user.UserType == UserGroupType.Parent ? x.IsForParents : user.UserType == UserGroupType.Pupil ? x.IsForPupils : x.IsForTeachers) != false)),
            NumberOfUnreadMessages = store.Messages.Count(x => x.ToUserIDs.Contains(user.ID) && !x.ReadBy.Contains(user.ID) && !x.Removed),
            NumberOfUnreadChatMessages = store.Chats.Where(x => x.MemberUserIDs.Contains(user.ID)).SelectMany(x => x.Messages).Count(x => x.FromUserID != user.ID && !x.ReadBy.Contains(user.ID) && !x.Removed),
            NumberOfUnreadClassMessages = store.ClassMessages.Count(x => classIDs.Contains(x.ClassID) && x.FromUserID != user.ID && !x.ReadBy.Contains(user.ID) && (x.Published || user.UserType == UserGroupType.Teacher)),
            NumberOfNotCompletedPolls = polls.Count,
            HasRequiredPolls = polls.Any(x => x.Required),
            NumberOfNotViewedPupilPayments = store.PupilPayments.Count(x => pupilIDs.Contains(x.PupilID) && !x.ViewedBy.Contains(user.ID)),
            NumberOfNotViewedSchoolServices = store.SchoolServices.Count(x => (!x.ClassIDs.Any() || x.ClassIDs.Intersect(classIDs).Any()) && !x.ViewedBy.Contains(user.ID)),
            // The periods are sent only when asked for.
            TimetablePeriod = fetchDayLimits && school.TimetablePeriod != null ? Tuple.Create(school.TimetablePeriod.Start, school.TimetablePeriod.End) : null,
            MenuPeriod = fetchDayLimits && school.MenuPeriod != null ? Tuple.Create(school.MenuPeriod.Start, school.MenuPeriod.End) : null,
            Licenses = school.Licenses,
            UrgentMessage = school.UrgentMessage,
        });
    }
}).RequireAuthorization();

app.MapGet("api/General/GetAuthToken", (HttpContext c) =>
{
    lock (store.Sync)
    {
        // A one-off token for opening the web portal signed in; it lasts five minutes.
        var token = new AuthTokenRecord { Token = NewToken(), UserID = ActingUser(c).ID, Expires = DateTime.UtcNow.AddMinutes(5) };
        store.AuthTokens.RemoveAll(x => x.Expires < DateTime.UtcNow);
        store.AuthTokens.Add(token);
        return Json(new AuthTokenModel { Token = token.Token });
    }
}).RequireAuthorization();

#endregion

#region The areas' endpoints (Areas/*.cs)

ProfileApi.Map(app, store);
TimetableApi.Map(app, store);
MarksApi.Map(app, store);
NewsApi.Map(app, store);
MessagesApi.Map(app, store);
ServicesApi.Map(app, store);
CalendarApi.Map(app, store);

#endregion

Console.WriteLine($"SchoolServer: {store.School.Name}, listening on http://127.0.0.1:{port}");
app.Run();
return 0;

/// <summary>
/// Keeps the data-protection keys that sign the cookie in memory instead of on disk.
/// </summary>
class MemoryKeyRepository : IXmlRepository
{
    private readonly List<XElement> _Elements = new();

    public IReadOnlyCollection<XElement> GetAllElements()
    {
        lock (_Elements)
        {
            return _Elements.ToList();
        }
    }

    public void StoreElement(XElement element, string friendlyName)
    {
        lock (_Elements)
        {
            _Elements.Add(element);
        }
    }
}
