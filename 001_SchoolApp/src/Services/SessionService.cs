/*
 * Holds the signed-in user's role, identity, class and section, and school base URL in memory, and
 * mirrors them to MAUI SecureStorage under fixed keys. LoadAsync restores the in-memory copy from
 * storage. The role-specific save methods fill it from a database row or an API user and write it
 * back, and Logout clears both. Other services read it, such as the BaseUrl used to build push.php
 * requests, so LoadAsync or a save must run before those calls. Numeric ids pass through
 * ParseLong, which turns blank or unreadable text into 0.
 */
using System.Globalization;
using Microsoft.Maui.Storage;

namespace SchoolApp.Services;

public class SessionService
{
    public string Role { get; private set; } = string.Empty;
    public string AccountName { get; private set; } = string.Empty;
    public string ClassName { get; private set; } = string.Empty;
    public string SectionName { get; private set; } = string.Empty;
    public string RegnNo { get; private set; } = string.Empty;
    public string Mobile { get; private set; } = string.Empty;
    public string BaseUrl { get; private set; } = string.Empty;
    public string SchoolCompanyName { get; private set; } = string.Empty;
    public string SchoolCity { get; private set; } = string.Empty;

    /// <summary>Numeric school account id (parent/student/teacher login).</summary>
    public long AccountId { get; private set; }

    /// <summary>Numeric class id (for Notifications filter).</summary>
    public long ClassId { get; private set; }

    /// <summary>Numeric section id (0 = whole class). For Notifications filter.</summary>
    public long SectionId { get; private set; }

    /// <summary>
    /// Login state is inferred from Role alone, and the role checks ignore case, so "student"
    /// matches IsStudent.
    /// </summary>
    public bool IsLoggedIn => !string.IsNullOrEmpty(Role);
    public bool IsStudent => Role.Equals("Student", StringComparison.OrdinalIgnoreCase);
    public bool IsTeacher => Role.Equals("Teacher", StringComparison.OrdinalIgnoreCase);
    public bool IsAdmin => Role.Equals("Admin", StringComparison.OrdinalIgnoreCase);

    public async Task LoadAsync()
    {
        Role         = await SecureStorage.Default.GetAsync("logged_in_role")  ?? "";
        AccountName  = await SecureStorage.Default.GetAsync("account_name")    ?? "";
        ClassName    = await SecureStorage.Default.GetAsync("class_name")       ?? "";
        SectionName  = await SecureStorage.Default.GetAsync("section_name")     ?? "";
        RegnNo       = await SecureStorage.Default.GetAsync("regn_no")          ?? "";
        Mobile       = await SecureStorage.Default.GetAsync("user_mobile")      ?? "";
        BaseUrl      = await SecureStorage.Default.GetAsync("base_url")         ?? "";
        SchoolCompanyName = await SecureStorage.Default.GetAsync("school_company_name") ?? "";
        SchoolCity        = await SecureStorage.Default.GetAsync("school_city")         ?? "";

        // Ids are stored as invariant-culture text and parsed back; a missing key yields 0.
        var idStr = await SecureStorage.Default.GetAsync("account_id");
        AccountId = ParseLong(idStr);

        var cidStr = await SecureStorage.Default.GetAsync("class_id");
        ClassId = ParseLong(cidStr);

        var sidStr = await SecureStorage.Default.GetAsync("section_id");
        SectionId = ParseLong(sidStr);
    }

    public async Task SaveSchoolIdentityAsync(string? companyName, string? city)
    {
        SchoolCompanyName = (companyName ?? string.Empty).Trim();
        SchoolCity        = (city ?? string.Empty).Trim();
        await SecureStorage.Default.SetAsync("school_company_name", SchoolCompanyName);
        await SecureStorage.Default.SetAsync("school_city", SchoolCity);
    }

    /// <summary>
    /// Columns absent from the row read as empty strings through GetString, so the matching ids
    /// become 0 and the names empty rather than throwing.
    /// </summary>
    public async Task SaveStudentAsync(System.Data.DataRow row, string mobile)
    {
        Role        = "Student";
        AccountId   = ParseLong(row.GetString("AccountID"));
        AccountName = row.GetString("FirstName");
        ClassId     = ParseLong(row.GetString("ClassID"));
        SectionId   = ParseLong(row.GetString("SectionID"));
        ClassName   = row.GetString("ClassName");
        SectionName = row.GetString("SectionName");
        RegnNo      = row.GetString("RegnNo");
        Mobile      = mobile;

        await SecureStorage.Default.SetAsync("logged_in_role", Role);
        await SecureStorage.Default.SetAsync("account_id",     AccountId.ToString(CultureInfo.InvariantCulture));
        await SecureStorage.Default.SetAsync("account_name",   AccountName);
        await SecureStorage.Default.SetAsync("class_id",       ClassId.ToString(CultureInfo.InvariantCulture));
        await SecureStorage.Default.SetAsync("section_id",     SectionId.ToString(CultureInfo.InvariantCulture));
        await SecureStorage.Default.SetAsync("class_name",     ClassName);
        await SecureStorage.Default.SetAsync("section_name",   SectionName);
        await SecureStorage.Default.SetAsync("regn_no",        RegnNo);
        await SecureStorage.Default.SetAsync("user_mobile",    Mobile);

        // base_url is only read here, never written, so BaseUrl reflects whatever that key already
        // holds when the save runs.
        var url = await SecureStorage.Default.GetAsync("base_url");
        BaseUrl = url ?? "";
    }

    /// <summary>
    /// Only role, account id, name, class name and mobile are written; ClassId, SectionId,
    /// SectionName and RegnNo keep their previous in-memory and stored values.
    /// </summary>
    public async Task SaveTeacherAsync(System.Data.DataRow row, string mobile)
    {
        Role        = "Teacher";
        AccountId   = ParseLong(row.GetString("AccountID"));
        AccountName = row.GetString("FirstName");
        ClassName   = row.GetString("ClassName");
        Mobile      = mobile;

        await SecureStorage.Default.SetAsync("logged_in_role", Role);
        await SecureStorage.Default.SetAsync("account_id",     AccountId.ToString(CultureInfo.InvariantCulture));
        await SecureStorage.Default.SetAsync("account_name",   AccountName);
        await SecureStorage.Default.SetAsync("class_name",     ClassName);
        await SecureStorage.Default.SetAsync("user_mobile",    Mobile);

        var url = await SecureStorage.Default.GetAsync("base_url");
        BaseUrl = url ?? "";
    }

    /// <summary>
    /// Admin rows use UserID and UserFullName, and the login username is kept in Mobile and under
    /// user_mobile.
    /// </summary>
    public async Task SaveAdminAsync(System.Data.DataRow row, string username)
    {
        Role        = "Admin";
        AccountId   = ParseLong(row.GetString("UserID"));
        AccountName = row.GetString("UserFullName");
        Mobile      = username;

        await SecureStorage.Default.SetAsync("logged_in_role", Role);
        await SecureStorage.Default.SetAsync("account_id",     AccountId.ToString(CultureInfo.InvariantCulture));
        await SecureStorage.Default.SetAsync("account_name",   AccountName);
        await SecureStorage.Default.SetAsync("user_mobile",    Mobile);

        var url = await SecureStorage.Default.GetAsync("base_url");
        BaseUrl = url ?? "";
    }

    /// <summary>
    /// Numeric ids are taken from the API user as they are; only null strings are replaced with
    /// empty ones.
    /// </summary>
    public async Task SaveFromApiAsync(AuthUser user)
    {
        Role        = user.Role;         AccountId   = user.AccountId;
        AccountName = user.AccountName ?? string.Empty;
        ClassId     = user.ClassId;      SectionId   = user.SectionId;
        ClassName   = user.ClassName ?? string.Empty;
        SectionName = user.SectionName ?? string.Empty;
        RegnNo      = user.RegnNo ?? string.Empty;
        Mobile      = user.Mobile ?? string.Empty;

        await SecureStorage.Default.SetAsync("logged_in_role", Role);
        await SecureStorage.Default.SetAsync("account_id",   AccountId.ToString(CultureInfo.InvariantCulture));
        await SecureStorage.Default.SetAsync("account_name", AccountName);
        await SecureStorage.Default.SetAsync("class_id",     ClassId.ToString(CultureInfo.InvariantCulture));
        await SecureStorage.Default.SetAsync("section_id",   SectionId.ToString(CultureInfo.InvariantCulture));
        await SecureStorage.Default.SetAsync("class_name",   ClassName);
        await SecureStorage.Default.SetAsync("section_name", SectionName);
        await SecureStorage.Default.SetAsync("regn_no",      RegnNo);
        await SecureStorage.Default.SetAsync("user_mobile",  Mobile);

        var url = await SecureStorage.Default.GetAsync("base_url");
        BaseUrl = url ?? "";
    }

    /// <summary>
    /// Clears every SecureStorage entry, not only the keys written by this class, so base_url and
    /// the db_* values read when sending pushes are removed too.
    /// </summary>
    public void Logout()
    {
        Role         = AccountName = ClassName = SectionName = RegnNo = Mobile = BaseUrl = string.Empty;
        SchoolCompanyName = SchoolCity = string.Empty;
        AccountId    = ClassId     = SectionId = 0;
        SecureStorage.Default.RemoveAll();
    }

    public string Initials
    {
        get
        {
            // A blank name gives "U". Otherwise the name is split on spaces: "jane van doe" gives
            // "JD" from the first and last words, and "amir" gives "A".
            if (string.IsNullOrWhiteSpace(AccountName)) return "U";
            var parts = AccountName.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            return parts.Length == 1
                ? parts[0].Substring(0, 1).ToUpperInvariant()
                : $"{parts[0][0]}{parts[^1][0]}".ToUpperInvariant();
        }
    }

    /// <summary>
    /// Parses invariant-culture text with NumberStyles.Any, so "1,234" gives 1234. Text that fails
    /// as a long but reads as a double is truncated, so "12.5" gives 12. Anything else, or blank
    /// text, gives 0.
    /// </summary>
    private static long ParseLong(string? input)
    {
        if (string.IsNullOrWhiteSpace(input))
            return 0;

        if (long.TryParse(input, NumberStyles.Any, CultureInfo.InvariantCulture, out var value))
            return value;

        // Some older secure-storage values may contain decimal-like strings.
        if (double.TryParse(input, NumberStyles.Any, CultureInfo.InvariantCulture, out var asDouble))
            return (long)asDouble;

        return 0;
    }
}

/// <summary>
/// Column lookup that returns an empty string for a missing column or a null value; DBNull also
/// becomes an empty string through its ToString.
/// </summary>
internal static class DataRowExtensions
{
    public static string GetString(this System.Data.DataRow row, string column)
        => row.Table.Columns.Contains(column) ? row[column]?.ToString() ?? string.Empty : string.Empty;
}
