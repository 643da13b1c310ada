// Stand-in for the school web API the app calls: the server's data. Everything lives in memory,
// loaded once at start from seed.json beside the program; what the app saves changes it until the
// server stops. The shapes here are the server's own records; the answers built from them use the
// app's shared models (SchoolApp.Shared).
using System.Security.Claims;
using Newtonsoft.Json;
using SchoolApp.Shared.Models;
using SchoolApp.Shared.Models.App;

namespace SchoolServer;

public partial class Store
{
    /// <summary>
    /// One lock for every read and write: the data is small and the requests are few.
    /// </summary>
    public readonly object Sync = new object();

    public int AppID { get; set; }
    public SchoolRecord School { get; set; }
    public List<ClassRecord> Classes { get; set; } = new();
    public List<PersonRecord> Pupils { get; set; } = new();
    public List<PersonRecord> Parents { get; set; } = new();
    public List<PersonRecord> Teachers { get; set; } = new();
    public List<PersonRecord> Staff { get; set; } = new();
    public List<UserRecord> Users { get; set; } = new();
    public List<CodeRecord> Codes { get; set; } = new();
    public List<RoleRecord> Roles { get; set; } = new();
    public List<ExternalAccountRecord> ExternalAccounts { get; set; } = new();


    /// <summary>
    /// Filled while the server runs: password resets asked for and one-off browser tokens.
    /// </summary>
    [JsonIgnore] public List<PasswordResetRecord> PasswordResets { get; } = new();
    [JsonIgnore] public List<AuthTokenRecord> AuthTokens { get; } = new();

    /// <summary>
    /// Reads seed.json, then each seed.*.json beside it (one per area), whose lists add to the ones read before.
    /// </summary>
    public static Store Load(string path)
    {
        var store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(path));
        var folder = Path.GetDirectoryName(Path.GetFullPath(path));
        foreach (var area in Directory.GetFiles(folder, Path.GetFileNameWithoutExtension(path) + ".*.json").OrderBy(x => x))
        {
            JsonConvert.PopulateObject(File.ReadAllText(area), store);
        }
        return store;
    }

    #region Look-ups

    public UserRecord FindUser(string id)
    {
        return Users.FirstOrDefault(x => x.ID == id);
    }

    public UserRecord FindUserByEmail(string email)
    {
        return Users.FirstOrDefault(x => string.Equals(x.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));
    }

    public PersonRecord FindPerson(UserGroupType type, int id)
    {
        var list = type switch
        {
            UserGroupType.Pupil => Pupils,
            UserGroupType.Parent => Parents,
            UserGroupType.Teacher => Teachers,
            _ => Staff,
        };
        return list.FirstOrDefault(x => x.ID == id);
    }

    /// <summary>
    /// The account signed in (its credentials are the stored ones).
    /// </summary>
    public UserRecord SignedInUser(HttpContext c)
    {
        return FindUser(c.User.FindFirstValue(ClaimTypes.NameIdentifier));
    }

    /// <summary>
    /// The account the signed-in one acts as (a linked account chosen in ConnectUsersPage, otherwise itself).
    /// </summary>
    public UserRecord ActingUser(HttpContext c)
    {
        return FindUser(c.User.FindFirstValue("acting"));
    }

    public string FullName(UserRecord user)
    {
        return FindPerson(user.UserType, user.PersonID)?.FullName ?? user.Email;
    }

    /// <summary>
    /// The pupils a user sees: a pupil sees itself, a parent its children, a teacher the pupils
    /// of the classes it teaches.
    /// </summary>
    public List<PersonRecord> PupilsOf(UserRecord user)
    {
        return user.UserType switch
        {
            UserGroupType.Pupil => Pupils.Where(x => x.ID == user.PersonID).ToList(),
            UserGroupType.Parent => Pupils.Where(x => x.ParentIDs.Contains(user.PersonID)).ToList(),
            UserGroupType.Teacher => Pupils.Where(x => ClassIDsOf(user).Contains(x.ClassID)).ToList(),
            _ => new List<PersonRecord>(),
        };
    }

    public List<int> ClassIDsOf(UserRecord user)
    {
        if (user.UserType == UserGroupType.Teacher)
        {
            return Classes.Where(x => x.TeacherIDs.Contains(user.PersonID)).Select(x => x.ID).ToList();
        }

        return PupilsOf(user).Select(x => x.ClassID).Distinct().ToList();
    }

    /// <summary>
    /// The accounts linked with this one, itself included.
    /// </summary>
    public List<UserRecord> ConnectedUsers(UserRecord user)
    {
        if (string.IsNullOrEmpty(user.ConnectGroup))
        {
            return new List<UserRecord> { user };
        }

        return Users.Where(x => x.ConnectGroup == user.ConnectGroup).ToList();
    }

    #endregion
}

public class SchoolRecord
{
    public int ID { get; set; }
    public string Name { get; set; }
    public string Region { get; set; }
    public bool HasExternalLogin { get; set; }
    public AppStyleModel AppStyle { get; set; }
    public SchoolSettings SchoolSettings { get; set; }
    public List<LocationModel> Locations { get; set; } = new();
    public List<string> Locales { get; set; } = new();
    public List<LicenseType> Licenses { get; set; } = new();
    public string UrgentMessage { get; set; }
    public PeriodRecord TimetablePeriod { get; set; }
    public PeriodRecord MenuPeriod { get; set; }
}

public class PeriodRecord
{
    public DateTime Start { get; set; }
    public DateTime End { get; set; }
}

public class ClassRecord
{
    public int ID { get; set; }
    public string Name { get; set; }
    /// <summary>
    /// The teachers of the class; the first is the class teacher.
    /// </summary>
    public List<int> TeacherIDs { get; set; } = new();
}

/// <summary>
/// A pupil, parent, teacher or staff member; only the fields of its kind are filled.
/// </summary>
public class PersonRecord
{
    public int ID { get; set; }
    public string FullName { get; set; }
    public string PersonCode { get; set; }
    public string Email { get; set; }
    public string Phone { get; set; }
    public int ClassID { get; set; }
    public List<int> ParentIDs { get; set; } = new();
    public List<string> Disciplines { get; set; } = new();
    public string Role { get; set; }
}

/// <summary>
/// An account that signs in to the app, tied to one person by UserType and PersonID.
/// </summary>
public class UserRecord
{
    public string ID { get; set; }
    public string Email { get; set; }
    public string Phone { get; set; }
    public string Password { get; set; }
    public UserGroupType UserType { get; set; }
    public int PersonID { get; set; }
    /// <summary>
    /// The registration code the account was made with.
    /// </summary>
    public string Code { get; set; }
    /// <summary>
    /// The code another account enters to link itself with this one.
    /// </summary>
    public string ConnectCode { get; set; }
    /// <summary>
    /// Accounts with the same group are linked; empty when the account is linked with none.
    /// </summary>
    public string ConnectGroup { get; set; }
    public bool SendEmail { get; set; }
    public List<PushNotificationType> Notifications { get; set; } = new();
    public int? LocationID { get; set; }
    public List<ExternalLoginRecord> ExternalLogins { get; set; } = new();
    public List<DeviceRecord> Devices { get; set; } = new();
}

public class ExternalLoginRecord
{
    public string Provider { get; set; }
    public string Key { get; set; }
}

public class DeviceRecord
{
    public string OSDeviceId { get; set; }
    public string Platform { get; set; }
    public string AppVersion { get; set; }
    public string Locale { get; set; }
    public DateTime SignedInAt { get; set; }
}

/// <summary>
/// A registration code given by the school to one person; UsedByUserID is set once an account is
/// made with it.
/// </summary>
public class CodeRecord
{
    public string Code { get; set; }
    public UserGroupType UserType { get; set; }
    public int PersonID { get; set; }
    public string UsedByUserID { get; set; }
}

/// <summary>
/// What each kind of user gets: its rights and the app's pages, tabs and home tiles.
/// </summary>
public class RoleRecord
{
    public UserGroupType UserType { get; set; }
    public List<Right> Rights { get; set; } = new();
    public AppModel AppModel { get; set; }
}

/// <summary>
/// An account at Google, Microsoft or Apple, for the stand-in sign-in service (api/Auth/{scheme}).
/// </summary>
public class ExternalAccountRecord
{
    public string Scheme { get; set; }
    public string Email { get; set; }
    public string Key { get; set; }
}

public class PasswordResetRecord
{
    public string Email { get; set; }
    public string Token { get; set; }
    public DateTime RequestedAt { get; set; }
}

public class AuthTokenRecord
{
    public string Token { get; set; }
    public string UserID { get; set; }
    public DateTime Expires { get; set; }
}
