/*
 * xUnit tests that drive the running site over plain HTTP through Browser, one test per page task,
 * and check each result three ways: the redirect Location or a rendered label, the list page that
 * shows the row, and the database row read through SiteFixture.Sql. Tests log in through the real
 * login form and keep the session in their Browser, so the order inside a test matters: login
 * first, then the forms. The database persists across tests and runs, so every created name comes
 * from Unique and rows are found again by those names. Helpers such as AddSchool and AddUser build
 * the fixtures a test needs through the same pages they test elsewhere.
 */
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace SchoolApp.Web.Tests
{
    // One test a page's job, each from the login page or the page that does it, with its effect checked
    // on the pages that list it and in the database.
    [Collection("site")]
    public class SiteTests
    {
        /// <summary>
        /// The shared fixture, built once for the "site" collection and handed to each test
        /// instance; it supplies the base URL for every Browser made here.
        /// </summary>
        readonly SiteFixture site;
        /// <summary>
        /// Static, so one count runs across all test instances in the process; only Unique touches
        /// it, through Interlocked.
        /// </summary>
        static int counter;

        /// <summary>
        /// xUnit makes a new SiteTests for each test, so instance state does not carry between
        /// tests; the database does, which is why names come from Unique.
        /// </summary>
        public SiteTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// Appends the low eight digits of the UTC tick count and the next counter value, e.g.
        /// "School" with ticks ending 12345678 and counter 4 gives "School123456784". The counter
        /// makes two calls in the same tick differ; the tick part makes names vary between runs
        /// against a database that keeps earlier rows. Callers pass plain words, so results hold
        /// only letters and digits and can sit inside SQL literals and cell checks.
        /// </summary>
        static string Unique(string name) => name + DateTime.UtcNow.Ticks % 100000000 + Interlocked.Increment(ref counter);

        Browser LogIn(string loginCode, string password)
        {
            // Submit first loads login.aspx to collect its hidden fields, then posts them with the
            // code, the password and the button's name and text, which tell the page which button
            // was pressed.
            var browser = new Browser(site).Submit("/login.aspx",
                ("txtLoginCodeOrUsername", loginCode), ("password_field", password), ("btnLogin", "Log in"));
            // The Browser does not follow redirects, so a successful login shows up as a 302 whose
            // Location is the dashboard; a failed login returns the login page instead and fails
            // these checks.
            Assert.Equal(HttpStatusCode.Found, browser.Status);
            Assert.Equal("/Dashboard/Dashboard.aspx", browser.Location);
            // The returned Browser holds the session cookie, so later calls on it act as the
            // logged-in user.
            return browser;
        }

        /// <summary>
        /// Logs in with the fixture's admin login code; the password is ADMIN_PASSWORD from the
        /// environment when set, otherwise the fixture's default.
        /// </summary>
        Browser Admin() => LogIn(SiteFixture.AdminLoginCode, SiteFixture.AdminPassword);

        // school/settings/Profile: a new school in a new district; returns its Id and SchoolCode.
        (string Id, string Code) AddSchool(Browser browser, string name)
        {
            // A fresh district per call, so each school sits in a district of its own that later
            // checks can open.
            string districtId = AddDistrict(browser, Unique("District"));
            // Adds a level named "Primary" on every call; the school needs a level, and
            // SchoolDetails later expects "Primary" as its level label.
            browser.Submit("/system/add-level.aspx", ("txtLevelName", "Primary"), ("txtShortName", "P"), ("btnAddLevel", "Add level"));
            // Takes the largest level Id as the one just added; this holds while tests run one at
            // a time in the collection and nothing else adds levels in between.
            string levelId = SiteFixture.Sql("SELECT MAX(Id) FROM Levels");
            // District and level go as the dropdowns' option values, i.e. the Ids just read from
            // the database.
            browser.Submit("/school/settings/Profile.aspx", ("txtSchoolName", name), ("txtEmail", "office@school.test"),
                ("ddlDistrict", districtId), ("txtAddress", "Hill Road 1"), ("txtPhoneNumber", "0700100200"),
                ("txtExamCenterNumber", "U0001"), ("ddlLevel", levelId), ("txtThemeColor", "#003366"),
                ("txtWebsite", "school.test"), ("txtHeadTeacher", "Ann Head"), ("txtMotto", "Learn"), ("btnSaveSchool", "Save school"));
            // The profile page answers the save with 200 rather than a redirect, so only the
            // status is checked and the result is read back from the database.
            Assert.Equal(HttpStatusCode.OK, browser.Status);
            // Both lookups go by name, which is unique because callers pass Unique names; the code
            // is whatever number the page assigned.
            return (SiteFixture.Sql($"SELECT Id FROM Schools WHERE Name = '{name}'"), SiteFixture.Sql($"SELECT SchoolCode FROM Schools WHERE Name = '{name}'"));
        }

        string AddDistrict(Browser browser, string name)
        {
            // Loads the add page for its hidden fields, then posts the name with the add button.
            browser.Submit("/system/add-district.aspx", ("txtDistrictName", name), ("btnAddDistrict", "Add district"));
            // A successful add redirects to the districts list; any other outcome leaves Location
            // null or different and fails here.
            Assert.Equal("/system/DistrictsList.aspx", browser.Location);
            // The Id is read back by the unique name, for use as a dropdown value and in list row
            // checks.
            return SiteFixture.Sql($"SELECT Id FROM Districts WHERE Name = '{name}'");
        }

        // system/Add-new-user: returns the login code the page built.
        string AddUser(Browser browser, string schoolId, string username, string password, string role = "Teacher")
        {
            // ddlSchool and ddlRole take option values: the school's Id and a role name such as
            // "Teacher", "Headteacher" or "Bursar".
            browser.Submit("/system/Add-new-user.aspx", ("ddlSchool", schoolId), ("txtName", "Name " + username),
                ("txtUsername", username), ("txtEmail", username + "@school.test"), ("txtPhone", "0711000000"),
                ("txtPassword", password), ("ddlRole", role), ("btnAddUser", "Add user"));
            // Success redirects to the user list filtered to the school the user joined.
            Assert.Equal("/system/manage-user.aspx?schoolId=" + schoolId, browser.Location);
            // Usernames are unique per call, so this returns the new user's code, e.g. "TR1."
            // followed by the school code for a school's first teacher.
            return SiteFixture.Sql($"SELECT LoginCode FROM Users WHERE Username = '{username}'");
        }

        // The name of a grid row's button (btnEdit, btnDelete...), the row found by its Id cell.
        static string RowButton(string html, string id, string button) =>
            Regex.Match(html, $"<td>{id}</td>.*?name=\"([^\"]*{button})\"", RegexOptions.Singleline).Groups[1].Value;

        // The set-new link of the reset mail to this address, read from the mail pickup folder (Web.config); deletes the mail.
        static string ResetLink(string email)
        {
            // Searches /tmp for .eml files and needs exactly one addressed to this email: Single
            // throws on none or several, which is why each read deletes its mail. The To line is
            // matched with its leading newline and trailing carriage return so the address cannot
            // match inside a longer one.
            string mail = Directory.GetFiles("/tmp", "*.eml").Single(f => File.ReadAllText(f).Contains("\nTo: " + email + "\r"));
            // Takes the first http URL to set-new.aspx with a query, up to the next whitespace.
            string link = Regex.Match(File.ReadAllText(mail), @"http\S*/set-new\.aspx\?\S*").Value;
            File.Delete(mail);
            return link;
        }

        /// <summary>
        /// Reads one named integer from the dashboard's JSON endpoint; GetProperty throws if the
        /// name is absent and GetInt32 if the value is not an integer. Each call makes a fresh
        /// request, so figures reflect the database at that moment.
        /// </summary>
        static int Figure(Browser browser, string name) =>
            System.Text.Json.JsonDocument.Parse(browser.Get("/Dashboard/indexValues.aspx").Html).RootElement.GetProperty(name).GetInt32();

        [Fact]
        public void LogIn_WithLoginCodeAndPassword_OpensDashboardOfUserAndSchool()
        {
            // The login step already checked the redirect; this opens the dashboard itself to read
            // its labels.
            var browser = Admin().Get("/Dashboard/Dashboard.aspx");
            Assert.Equal(HttpStatusCode.OK, browser.Status);
            Assert.Equal("admin", browser.Label("lblUsername"));
            Assert.Equal("Director", browser.Label("lblRole"));
            Assert.Equal("Head office", browser.Label("lblSchoolName"));
            // The login sets LoggedIn in the database, not only in the session.
            Assert.Equal("1", SiteFixture.Sql("SELECT LoggedIn FROM Users WHERE LoginCode = 'DIR1.50001'"));
        }

        [Fact]
        public void LogIn_WithAnEmptyField_AsksForBoth()
        {
            // An empty login code with a password is refused before any lookup, and the message
            // asks for both fields even though only the code is empty.
            var browser = new Browser(site).Submit("/login.aspx", ("txtLoginCodeOrUsername", ""), ("password_field", "x"), ("btnLogin", "Log in"));
            Assert.Equal("Please enter both login code and password.", browser.Label("lblMessage"));
            // The same Browser reloads the page on Submit, so the second try starts from a fresh
            // form.
            browser.Submit("/login.aspx", ("txtLoginCodeOrUsername", "NOBODY1.1"), ("password_field", "x"), ("btnLogin", "Log in"));
            Assert.Equal("User not found.", browser.Label("lblMessage"));
        }

        [Fact]
        public void LogIn_WrongPasswordThreeTimes_LocksTheUser()
        {
            var admin = Admin();
            string user = Unique("lock");
            // The user goes into school 50001, the admin's own school in these tests, so no new
            // school is needed.
            string code = AddUser(admin, SiteFixture.Sql("SELECT Id FROM Schools WHERE SchoolCode = '50001'"), user, "Right#Pass1");
            var browser = new Browser(site);
            (string, string)[] wrong = { ("txtLoginCodeOrUsername", code), ("password_field", "wrong"), ("btnLogin", "Log in") };
            // Each failed attempt is counted for the user and shown; the count survives between
            // requests, since each Submit loads a fresh form.
            Assert.Equal("Invalid login code/password. Attempts: 1", browser.Submit("/login.aspx", wrong).Label("lblMessage"));
            Assert.Equal("Invalid login code/password. Attempts: 2", browser.Submit("/login.aspx", wrong).Label("lblMessage"));
            // The third failure locks the user instead of showing "Attempts: 3".
            Assert.Equal("Account is locked due to too many failed attempts.", browser.Submit("/login.aspx", wrong).Label("lblMessage"));
            // Even the right password is refused once locked, with a different message than the
            // one shown at the lock.
            browser.Submit("/login.aspx", ("txtLoginCodeOrUsername", code), ("password_field", "Right#Pass1"), ("btnLogin", "Log in"));
            Assert.Equal("Account is locked. Please contact support.", browser.Label("lblMessage"));
            // The lock is stored in the database, where a password reset later clears it.
            Assert.Equal("1", SiteFixture.Sql($"SELECT Locked FROM Users WHERE LoginCode = '{code}'"));
        }

        [Fact]
        public void ForgotPassword_ByEmailOrUsername_MailsTheSetNewLinkOfThatUser()
        {
            string user = Unique("forgot");
            AddUser(Admin(), SiteFixture.Sql("SELECT Id FROM Schools WHERE SchoolCode = '50001'"), user, "Old#Pass1");
            // Requests by email address; the next test shows a username works too.
            var browser = new Browser(site).Submit("/forgot-password.aspx", ("txtUsernameOrEmail", user + "@school.test"), ("btnRequestReset", "Reset password"));
            Assert.Equal("A link to reset your password has been sent to your email.", browser.Label("lblMessage"));
            // The link must be BaseUrl, set-new.aspx, the username and a 64-hex-digit token;
            // {{64}} in the interpolated string renders as the regex quantifier {64}.
            Assert.Matches($"^{site.BaseUrl}/set-new.aspx\\?user={user}&token=[0-9a-f]{{64}}$", ResetLink(user + "@school.test"));
            // An unknown name gets "User not found." instead of a mail.
            browser.Submit("/forgot-password.aspx", ("txtUsernameOrEmail", "nobody-" + user), ("btnRequestReset", "Reset password"));
            Assert.Equal("User not found.", browser.Label("lblMessage"));
        }

        [Fact]
        public void SetNew_StrongPassword_ReplacesItAndUnlocks_WeakOneIsRefused()
        {
            string user = Unique("reset");
            string code = AddUser(Admin(), SiteFixture.Sql("SELECT Id FROM Schools WHERE SchoolCode = '50001'"), user, "Old#Pass1");
            // Locks directly in the database so the test can check that a reset clears the lock.
            SiteFixture.Sql($"UPDATE Users SET Locked = 1 WHERE LoginCode = '{code}'");
            // Posting to set-new with only a user and no token is refused.
            var browser = new Browser(site).Submit("/set-new.aspx?user=" + user, ("txtNewPassword", "New#Pass2"), ("btnSetPassword", "Set password"));
            Assert.Equal("Error resetting password. Please try again.", browser.Label("lblMessage"));
            // MySQL compares the stored hash with SHA2 of the old password and returns 1 when
            // equal, showing the tokenless post changed nothing.
            Assert.Equal("1", SiteFixture.Sql($"SELECT Password = SHA2('Old#Pass1', 256) FROM Users WHERE LoginCode = '{code}'"));
            browser.Submit("/forgot-password.aspx", ("txtUsernameOrEmail", user), ("btnRequestReset", "Reset password"));
            // Keeps only path and query so the link is replayed against this Browser's base URL.
            string link = new Uri(ResetLink(user + "@school.test")).PathAndQuery;
            // An eight-letter lower-case password is refused; only the start of the message is
            // compared.
            browser.Submit(link, ("txtNewPassword", "weakpass"), ("btnSetPassword", "Set password"));
            Assert.StartsWith("Password must be at least 8 characters", browser.Label("lblMessage"));
            browser.Submit(link, ("txtNewPassword", "New#Pass2"), ("btnSetPassword", "Set password"));
            Assert.Equal("Password has been successfully reset.", browser.Label("lblMessage"));
            // The successful reset also clears Locked.
            Assert.Equal("0", SiteFixture.Sql($"SELECT Locked FROM Users WHERE LoginCode = '{code}'"));
            // LogIn asserts the dashboard redirect, showing the new password works.
            LogIn(code, "New#Pass2");
            // Reusing the same link after success is refused, so a token serves once.
            browser.Submit(link, ("txtNewPassword", "Other#Pass3"), ("btnSetPassword", "Set password"));
            Assert.Equal("Error resetting password. Please try again.", browser.Label("lblMessage"));
            // Opening set-new with no query redirects a fresh visitor to the forgot-password page.
            Assert.Equal("/forgot-password.aspx", new Browser(site).Get("/set-new.aspx").Location);
        }

        [Fact]
        public void Dashboard_WithoutLogIn_GoesToLogIn_AndShowsItsFigures()
        {
            // A fresh Browser has no session cookie.
            var browser = new Browser(site).Get("/Dashboard/Dashboard.aspx");
            Assert.Equal(HttpStatusCode.Found, browser.Status);
            Assert.Equal("/login.aspx", browser.Location);
            // The figures endpoint answers without a session; NewEnrollments is expected first in
            // the JSON at 150, and AmountRemaining at 5000.
            browser.Get("/Dashboard/indexValues.aspx");
            Assert.StartsWith("{\"NewEnrollments\":150,", browser.Html);
            Assert.Contains("\"AmountRemaining\":5000", browser.Html);
        }

        [Fact]
        public void LogOut_EndsTheSession()
        {
            // First path: the logout page opened as a link.
            var browser = Admin().Get("/Dashboard/logout.aspx");
            // The redirect carries a message in its query; decoding and mapping + to space lets
            // the check read as plain text whichever way the spaces were encoded.
            Assert.Equal("/login.aspx?message=You have been logged out.", WebUtility.UrlDecode(browser.Location).Replace('+', ' '));
            // Logout clears the LoggedIn flag that login set.
            Assert.Equal("0", SiteFixture.Sql("SELECT LoggedIn FROM Users WHERE LoginCode = 'DIR1.50001'"));
            // The old session cookie no longer opens the dashboard.
            Assert.Equal("/login.aspx", browser.Get("/Dashboard/Dashboard.aspx").Location);

            // Second path: a fresh login, then the dashboard's own logout button posted with the
            // page's hidden fields.
            browser = Admin().Submit("/Dashboard/Dashboard.aspx", ("btnLogout", "Log out"));
            Assert.Equal("/login.aspx", browser.Location);
            Assert.Equal("/login.aspx", browser.Get("/Dashboard/Dashboard.aspx").Location);
        }

        [Fact]
        public void AddDistrict_ShowsInTheList()
        {
            var browser = Admin();
            string name = Unique("District");
            AddDistrict(browser, name);
            // The list must show the name as a whole table cell.
            Assert.Contains("<td>" + name + "</td>", browser.Get("/system/DistrictsList.aspx").Html);
        }

        [Fact]
        public void AddLevel_ShowsInTheList_AndDeleteRemovesIt()
        {
            var browser = Admin();
            string name = Unique("Level");
            browser.Submit("/system/add-level.aspx", ("txtLevelName", name), ("txtShortName", "L"), ("btnAddLevel", "Add level"));
            // Adding a level redirects to the levels list.
            Assert.Equal("/system/LevelList.aspx", browser.Location);
            string id = SiteFixture.Sql($"SELECT Id FROM Levels WHERE LevelName = '{name}'");
            browser.Get("/system/LevelList.aspx");
            // The row is checked as adjacent Id, name and short-name cells, so all three must
            // render in this order.
            Assert.Contains($"<td>{id}</td><td>{name}</td><td>L</td>", browser.Html);
            // Finds the delete button's generated name after the row's Id cell; Singleline lets
            // .*? cross line breaks, and the lazy match stops at the first name ending in
            // btnDelete.
            string button = Regex.Match(browser.Html, $"<td>{id}</td>.*?name=\"([^\"]*btnDelete)\"", RegexOptions.Singleline).Groups[1].Value;
            // Posting the button's name with its text triggers that row's delete on post-back.
            browser.Submit("/system/LevelList.aspx", (button, "Delete"));
            Assert.Equal("/system/LevelList.aspx", browser.Location);
            // Follows the redirect by hand, since Browser does not.
            Assert.DoesNotContain("<td>" + name + "</td>", browser.Get(browser.Location).Html);
            // Sql returns null when the query yields no row.
            Assert.Null(SiteFixture.Sql($"SELECT Id FROM Levels WHERE Id = {id}"));
        }

        [Fact]
        public void AddSchool_GetsTheNextSchoolCode_AndIsListedUnderItsDistrict()
        {
            var browser = Admin();
            // Read before the add: e.g. if the largest code is 50003, the new school must get
            // 50004. int.Parse throws if that value is not a plain number.
            string before = SiteFixture.Sql("SELECT MAX(SchoolCode) FROM Schools");
            string name = Unique("School");
            var school = AddSchool(browser, name);
            Assert.Equal((int.Parse(before) + 1).ToString(), school.Code);
            string districtId = SiteFixture.Sql($"SELECT District_Id FROM Schools WHERE Id = {school.Id}");
            browser.Get("/system/DistrictsList.aspx");
            // The row of the new school's district supplies the button that opens its schools.
            string button = Regex.Match(browser.Html, $"<td>{districtId}</td>.*?name=\"([^\"]*btnViewSchools)\"", RegexOptions.Singleline).Groups[1].Value;
            browser.Submit("/system/DistrictsList.aspx", (button, "Schools"));
            Assert.Equal("/system/schoolsList.aspx?districtId=" + districtId, browser.Location);
            // Row cells in order: Id, name, email, phone, address and an Active status for a new
            // school.
            Assert.Contains($"<td>{school.Id}</td><td>{name}</td><td>office@school.test</td><td>0700100200</td><td>Hill Road 1</td><td>Active</td>",
                browser.Get(browser.Location).Html);
            // The list's add-school button redirects to the profile page AddSchool uses.
            Assert.Equal("/school/settings/Profile.aspx", browser.Submit("/system/schoolsList.aspx?districtId=" + districtId, ("btnAddSchool", "Add a school")).Location);
        }

        [Fact]
        public void AddUser_BuildsTheLoginCode_ListsAndDeletesTheUser()
        {
            var browser = Admin();
            // A new school, so its user numbering starts at 1.
            var school = AddSchool(browser, Unique("School"));
            string first = Unique("teacher"), second = Unique("teacher");
            // Codes count per role within the school: two teachers get TR1 and TR2, while the
            // first head teacher starts again at HM1.
            Assert.Equal("TR1." + school.Code, AddUser(browser, school.Id, first, "Pass#word1"));
            Assert.Equal("TR2." + school.Code, AddUser(browser, school.Id, second, "Pass#word1"));
            Assert.Equal("HM1." + school.Code, AddUser(browser, school.Id, Unique("head"), "Pass#word1", "Headteacher"));
            // The built code works as a login for the second teacher.
            LogIn("TR2." + school.Code, "Pass#word1");

            browser.Get("/system/manage-user.aspx?schoolId=" + school.Id);
            Assert.Contains($"<td>{first}</td><td>{first}@school.test</td><td>0711000000</td><td>Teacher</td>", browser.Html);
            string id = SiteFixture.Sql($"SELECT Id FROM Users WHERE Username = '{first}'");
            string button = Regex.Match(browser.Html, $"<td>{id}</td>.*?name=\"([^\"]*btnDelete)\"", RegexOptions.Singleline).Groups[1].Value;
            // The delete post-back answers with the refreshed list itself, so its HTML is checked
            // without following a redirect.
            browser.Submit("/system/manage-user.aspx?schoolId=" + school.Id, (button, "Delete"));
            Assert.DoesNotContain($"<td>{first}</td>", browser.Html);
            Assert.Contains($"<td>{second}</td>", browser.Html);
            Assert.Null(SiteFixture.Sql($"SELECT Id FROM Users WHERE Id = {id}"));
        }

        [Fact]
        public void AddUser_WithoutSchool_ShowsAnErrorToast()
        {
            string user = Unique("noschool");
            // An empty ddlSchool value makes the add fail.
            var browser = Admin().Submit("/system/Add-new-user.aspx", ("ddlSchool", ""), ("txtName", "No School"), ("txtUsername", user),
                ("txtEmail", "x@school.test"), ("txtPhone", "1"), ("txtPassword", "Pass#word1"), ("ddlRole", "Teacher"), ("btnAddUser", "Add user"));
            Assert.Equal(HttpStatusCode.OK, browser.Status);
            // The page answers 200 and reports the failure through a showToast script call rather
            // than a label.
            Assert.Contains("showToast('error', 'Failed to add user:", browser.Html);
            Assert.Null(SiteFixture.Sql($"SELECT Id FROM Users WHERE Username = '{user}'"));
        }

        [Fact]
        public void AddClass_BothWays_ListsTheClassesOfTheSchool()
        {
            var browser = Admin();
            string schoolId = SiteFixture.Sql("SELECT Id FROM Schools WHERE SchoolCode = '50001'");
            string byForm = Unique("Form"), byPost = Unique("Post");
            // The form page reports in lblMessage and stays on the page.
            browser.Submit("/school/academics/new_class.aspx", ("txtClassName", byForm), ("txtShortName", "F1"), ("btnAddClass", "Add class"));
            Assert.Equal("Class added successfully!", browser.Label("lblMessage"));
            // An empty class name is refused with a prompt.
            browser.Submit("/school/academics/new_class.aspx", ("txtClassName", ""), ("txtShortName", "F1"), ("btnAddClass", "Add class"));
            Assert.Equal("Please fill in all fields.", browser.Label("lblMessage"));
            // addClass.aspx takes a bare urlencoded post with no view state and answers with plain
            // text, so no page is loaded first.
            browser.Post("/school/academics/addClass.aspx", new Dictionary<string, string> { ["className"] = byPost, ["classShortName"] = "P1" });
            Assert.Equal("Class added successfully!", browser.Html);

            browser.Get("/school/academics/classes.aspx");
            Assert.Contains($"<tr><td>{byForm}</td><td>F1</td>", browser.Html);
            Assert.Contains($"<tr><td>{byPost}</td><td>P1</td>", browser.Html);
            // (?s) lets .* span lines; the pattern requires the class row inside a table that
            // closes before the page's </html>, so the rows render within the page.
            Assert.Matches($"(?s)<table.*<tr><td>{byForm}</td>.*</table>.*</html>", browser.Html);
            // Classes the admin adds go to school 50001, the admin's school.
            Assert.Equal(schoolId, SiteFixture.Sql($"SELECT SchoolId FROM Classes WHERE ClassName = '{byPost}'"));
        }

        [Fact]
        public void MyProfile_ShowsTheUser()
        {
            var browser = Admin();
            string id = SiteFixture.Sql("SELECT Id FROM Users WHERE LoginCode = 'DIR1.50001'");
            // The dashboard links to the profile page by the user's Id.
            Assert.Contains($"user/my-profile.aspx?id={id}", browser.Get("/Dashboard/Dashboard.aspx").Html);
            browser.Get("/Dashboard/user/my-profile.aspx?id=" + id);
            Assert.Equal("Administrator", browser.Label("lblName"));
            Assert.Equal("admin", browser.Label("lblUsername"));
            Assert.Equal("admin@localhost", browser.Label("lblEmail"));
            Assert.Equal("Director", browser.Label("lblRole"));
            // Only checks that a creation time is shown, since its value is not fixed.
            Assert.NotEmpty(browser.Label("lblCreated"));
            // The Back button redirects to the dashboard.
            Assert.Equal("/Dashboard/Dashboard.aspx", browser.Submit("/Dashboard/user/my-profile.aspx?id=" + id, ("btnBack", "Back")).Location);
            // A visitor without a session is redirected, and the response body must not carry the
            // admin's email.
            var visitor = new Browser(site).Get("/Dashboard/user/my-profile.aspx?id=" + id);
            Assert.Equal("/login.aspx", visitor.Location);
            Assert.DoesNotContain("admin@localhost", visitor.Html);
        }

        [Fact]
        public void DeleteClass_FromTheDashboard_RemovesItForTheSchoolOnly()
        {
            var browser = Admin();
            string name = Unique("Gone");
            browser.Post("/school/academics/addClass.aspx", new Dictionary<string, string> { ["className"] = name, ["classShortName"] = "G1" });
            // The class's Id is read from the deleteClass(...) call rendered in its row; \d+ takes
            // the number.
            string id = Regex.Match(browser.Get("/school/academics/classes.aspx").Html, $"<td>{name}</td>.*?deleteClass\\((\\d+)\\)").Groups[1].Value;
            Assert.Equal(SiteFixture.Sql($"SELECT Id FROM Classes WHERE ClassName = '{name}'"), id);
            // The dashboard's script posts deleteClassId, the same field this test sends directly.
            Assert.Contains("body.append('deleteClassId', id);", browser.Get("/Dashboard/Dashboard.aspx").Html);
            // One form serves both delete attempts below.
            var delete = new Dictionary<string, string> { ["deleteClassId"] = id };

            // A user of a second school, logged in with its own session, tries the delete first.
            var school = AddSchool(browser, Unique("School"));
            string user = Unique("other");
            var other = LogIn(AddUser(browser, school.Id, user, "Pass#word1"), "Pass#word1");
            other.Post("/school/academics/addClass.aspx", delete);
            // The class still exists, so the delete acts only on classes of the caller's school.
            Assert.Equal(id, SiteFixture.Sql($"SELECT Id FROM Classes WHERE Id = {id}"));

            // The admin's delete answers with plain text and removes the row.
            Assert.Equal("Class deleted successfully!", browser.Post("/school/academics/addClass.aspx", delete).Html);
            Assert.DoesNotContain($"<td>{name}</td>", browser.Get("/school/academics/classes.aspx").Html);
            Assert.Null(SiteFixture.Sql($"SELECT Id FROM Classes WHERE Id = {id}"));
        }

        [Fact]
        public void EditLevel_FromTheList_SavesTheChange()
        {
            var browser = Admin();
            string name = Unique("Level"), renamed = Unique("Renamed");
            browser.Submit("/system/add-level.aspx", ("txtLevelName", name), ("txtShortName", "L"), ("btnAddLevel", "Add level"));
            string id = SiteFixture.Sql($"SELECT Id FROM Levels WHERE LevelName = '{name}'");
            // RowButton finds the row's edit button; posting it redirects to the edit page with
            // the level's Id.
            browser.Submit("/system/LevelList.aspx", (RowButton(browser.Get("/system/LevelList.aspx").Html, id, "btnEdit"), "Edit"));
            Assert.Equal("/system/EditLevel.aspx?levelId=" + id, browser.Location);
            // The edit page pre-fills the text box with the current name.
            Assert.Contains($"value=\"{name}\"", browser.Get(browser.Location).Html);
            browser.Submit("/system/EditLevel.aspx?levelId=" + id, ("txtLevelName", renamed), ("txtShortName", "R"), ("btnSaveLevel", "Save level"));
            Assert.Equal("/system/LevelList.aspx", browser.Location);
            Assert.Contains($"<td>{id}</td><td>{renamed}</td><td>R</td>", browser.Get(browser.Location).Html);
            Assert.Equal(renamed, SiteFixture.Sql($"SELECT LevelName FROM Levels WHERE Id = {id}"));
        }

        [Fact]
        public void EditUser_FromTheList_SavesTheChange()
        {
            var browser = Admin();
            string schoolId = SiteFixture.Sql("SELECT Id FROM Schools WHERE SchoolCode = '50001'");
            string user = Unique("edit"), renamed = Unique("edited");
            AddUser(browser, schoolId, user, "Pass#word1");
            string id = SiteFixture.Sql($"SELECT Id FROM Users WHERE Username = '{user}'");
            string list = "/system/manage-user.aspx?schoolId=" + schoolId;
            browser.Submit(list, (RowButton(browser.Get(list).Html, id, "btnEdit"), "Edit"));
            Assert.Equal("/system/EditUser.aspx?userId=" + id, browser.Location);
            // The edit form pre-fills the current email.
            Assert.Contains($"value=\"{user}@school.test\"", browser.Get(browser.Location).Html);
            // Role is not posted, and the list still shows Teacher afterwards.
            browser.Submit("/system/EditUser.aspx?userId=" + id, ("txtName", "New Name"), ("txtUsername", renamed),
                ("txtEmail", renamed + "@school.test"), ("txtPhone", "0722"), ("btnSaveUser", "Save user"));
            // Saving redirects back to the same school's user list.
            Assert.Equal(list, browser.Location);
            // Row cells run Id, name, username, email, phone, role.
            Assert.Contains($"<td>{id}</td><td>New Name</td><td>{renamed}</td><td>{renamed}@school.test</td><td>0722</td><td>Teacher</td>", browser.Get(list).Html);
            Assert.Equal(renamed, SiteFixture.Sql($"SELECT Username FROM Users WHERE Id = {id}"));
        }

        [Fact]
        public void EditSchool_FromTheList_SavesTheChange()
        {
            var browser = Admin();
            var school = AddSchool(browser, Unique("School"));
            // District and level are read back so the edit form reposts the current values.
            string renamed = Unique("Renamed"), districtId = SiteFixture.Sql($"SELECT District_Id FROM Schools WHERE Id = {school.Id}");
            string levelId = SiteFixture.Sql($"SELECT Level_Id FROM Schools WHERE Id = {school.Id}"), list = "/system/schoolsList.aspx?districtId=" + districtId;
            browser.Submit(list, (RowButton(browser.Get(list).Html, school.Id, "btnEdit"), "Edit"));
            Assert.Equal("/system/EditSchool.aspx?schoolId=" + school.Id, browser.Location);
            Assert.Contains("value=\"Ann Head\"", browser.Get(browser.Location).Html);
            browser.Submit("/system/EditSchool.aspx?schoolId=" + school.Id, ("txtSchoolName", renamed), ("txtEmail", "new@school.test"),
                ("ddlDistrict", districtId), ("txtAddress", "Lake Road 2"), ("txtPhoneNumber", "0700999"), ("txtExamCenterNumber", "U0001"),
                ("ddlLevel", levelId), ("txtThemeColor", "#003366"), ("txtWebsite", "school.test"), ("txtHeadTeacher", "Ann Head"),
                ("txtMotto", "Learn"), ("btnSaveSchool", "Save school"));
            Assert.Equal(list, browser.Location);
            Assert.Contains($"<td>{school.Id}</td><td>{renamed}</td><td>new@school.test</td><td>0700999</td><td>Lake Road 2</td>", browser.Get(list).Html);
            Assert.Equal(renamed, SiteFixture.Sql($"SELECT Name FROM Schools WHERE Id = {school.Id}"));
            // Editing keeps the SchoolCode assigned when the school was added.
            Assert.Equal(school.Code, SiteFixture.Sql($"SELECT SchoolCode FROM Schools WHERE Id = {school.Id}"));
        }

        [Fact]
        public void SchoolDetails_FromTheList_ShowsTheSchool()
        {
            var browser = Admin();
            string name = Unique("School");
            var school = AddSchool(browser, name);
            string districtId = SiteFixture.Sql($"SELECT District_Id FROM Schools WHERE Id = {school.Id}"), list = "/system/schoolsList.aspx?districtId=" + districtId;
            browser.Submit(list, (RowButton(browser.Get(list).Html, school.Id, "btnViewDetails"), "Details"));
            Assert.Equal("/system/SchoolDetails.aspx?schoolId=" + school.Id, browser.Location);
            browser.Get(browser.Location);
            Assert.Equal(name, browser.Label("lblSchoolName"));
            Assert.Equal(school.Code, browser.Label("lblSchoolCode"));
            Assert.Equal(SiteFixture.Sql($"SELECT Name FROM Districts WHERE Id = {districtId}"), browser.Label("lblDistrict"));
            Assert.Equal("Primary", browser.Label("lblLevel"));
            Assert.Equal("Ann Head", browser.Label("lblHeadTeacher"));
            // The details page links back to its district's school list by a relative href.
            Assert.Contains($"href=\"schoolsList.aspx?districtId={districtId}\"", browser.Html);
        }

        [Fact]
        public void EditProfile_FromMyProfile_SavesTheChange()
        {
            string user = Unique("own"), renamed = Unique("mine");
            // The new teacher logs in with its own session for the rest of the test.
            var browser = LogIn(AddUser(Admin(), SiteFixture.Sql("SELECT Id FROM Schools WHERE SchoolCode = '50001'"), user, "Pass#word1"), "Pass#word1");
            string id = SiteFixture.Sql($"SELECT Id FROM Users WHERE Username = '{user}'"), profile = "/Dashboard/user/my-profile.aspx?id=" + id;
            // The Edit button on the profile redirects to the edit page for the same Id.
            browser.Submit(profile, ("btnEdit", "Edit"));
            Assert.Equal("/Dashboard/user/edit-profile.aspx?id=" + id, browser.Location);
            Assert.Contains($"value=\"{user}\"", browser.Get(browser.Location).Html);
            browser.Submit("/Dashboard/user/edit-profile.aspx?id=" + id, ("txtName", "Own Name"), ("txtUsername", renamed),
                ("txtEmail", renamed + "@school.test"), ("txtPhone", "0733"), ("btnSave", "Save"));
            // Saving redirects back to the profile.
            Assert.Equal(profile, browser.Location);
            browser.Get(profile);
            Assert.Equal("Own Name", browser.Label("lblName"));
            Assert.Equal(renamed, browser.Label("lblUsername"));
            Assert.Equal("0733", browser.Label("lblPhone"));
            Assert.Equal(renamed + "@school.test", SiteFixture.Sql($"SELECT Email FROM Users WHERE Id = {id}"));

            string adminId = SiteFixture.Sql("SELECT Id FROM Users WHERE LoginCode = 'DIR1.50001'");
            // Opening another user's profile redirects the teacher to the dashboard, and the
            // response carries none of that user's data.
            Assert.Equal("/Dashboard/Dashboard.aspx", browser.Get("/Dashboard/user/my-profile.aspx?id=" + adminId).Location);
            Assert.DoesNotContain("admin@localhost", browser.Html);
            // Another user's edit page does not show its email either, nor does the teacher's own
            // edit page to an anonymous visitor.
            Assert.DoesNotContain("admin@localhost", browser.Get("/Dashboard/user/edit-profile.aspx?id=" + adminId).Html);
            Assert.DoesNotContain(renamed + "@school.test", new Browser(site).Get("/Dashboard/user/edit-profile.aspx?id=" + id).Html);
        }

        [Fact]
        public void NewStudent_WithClassAndPicture_IsSaved()
        {
            var browser = Admin();
            // The picture's file name is built from the unique surname, so its saved path is new
            // on each run.
            string className = Unique("Class"), surname = Unique("Okello"), picture = surname + ".png";
            browser.Post("/school/academics/addClass.aspx", new Dictionary<string, string> { ["className"] = className, ["classShortName"] = "S1" });
            string classId = SiteFixture.Sql($"SELECT Id FROM Classes WHERE ClassName = '{className}'");
            // The new class appears as a class dropdown option whose value is its Id.
            Assert.Contains($"<option value=\"{classId}\">{className}</option>", browser.Get("/student/create.aspx").Html);
            // The picture bytes are a short ASCII text, so the served file can be compared as a
            // string.
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes("picture of " + surname);
            // Upload posts multipart/form-data with the page's hidden fields, the file under
            // fuPicture and the rest as text parts.
            browser.Upload("/student/create.aspx", ("fuPicture", picture, bytes), ("txtSurname", surname), ("txtFirstName", "Ann"),
                ("ddlGender", "Female"), ("txtDOB", "2015-03-01"), ("txtEnrollDate", "2026-01-10"), ("txtAddress", "Hill Road 1"),
                ("txtFormerSchool", "None"), ("txtGradeJoining", "P1"), ("ddlClass", classId), ("txtParentName", "Mary"),
                ("txtParentPhone", "0744"), ("txtNIN", "NIN1"), ("btnSave", "Save"));
            Assert.Equal("Student saved successfully!", browser.Label("lblMessage"));
            // The student is found by several saved fields at once, which checks that those were
            // stored, and must belong to school 50001.
            string id = SiteFixture.Sql($"SELECT Id FROM Students WHERE Surname = '{surname}' AND ClassId = {classId} AND DOB = '2015-03-01' AND ParentPhone = '0744' " +
                $"AND SchoolId = (SELECT Id FROM Schools WHERE SchoolCode = '50001')");
            Assert.NotNull(id);
            // The stored path is app-relative and keeps the uploaded file name.
            Assert.Equal("~/img/students/" + picture, SiteFixture.Sql($"SELECT Picture FROM Students WHERE Id = {id}"));
            // The picture is served back with the exact bytes uploaded.
            Assert.Equal("picture of " + surname, browser.Get("/img/students/" + picture).Html);
        }

        [Fact]
        public void Dashboard_CountsFollowTheClassesTeachersAndStudentsAdded()
        {
            var browser = Admin();
            string schoolId = SiteFixture.Sql("SELECT Id FROM Schools WHERE SchoolCode = '50001'");
            // The three figures are read before adding anything, and the class count must match
            // the database for the admin's school.
            int classes = Figure(browser, "ClassesCount"), teachers = Figure(browser, "TotalTeachers"), students = Figure(browser, "TotalStudents");
            Assert.Equal(SiteFixture.Sql($"SELECT COUNT(*) FROM Classes WHERE SchoolId = {schoolId}"), classes.ToString());
            string className = Unique("Class");
            browser.Post("/school/academics/addClass.aspx", new Dictionary<string, string> { ["className"] = className, ["classShortName"] = "C1" });
            // A teacher and a bursar are added; only the teacher must raise TotalTeachers.
            AddUser(browser, schoolId, Unique("teacher"), "Pass#word1");
            AddUser(browser, schoolId, Unique("bursar"), "Pass#word1", "Bursar");
            // The student form is posted with only some fields and no picture, as urlencoded form
            // data.
            browser.Submit("/student/create.aspx", ("txtSurname", Unique("Pupil")), ("txtFirstName", "Bo"), ("ddlGender", "Male"),
                ("ddlClass", SiteFixture.Sql($"SELECT Id FROM Classes WHERE ClassName = '{className}'")), ("btnSave", "Save"));
            Assert.Equal(classes + 1, Figure(browser, "ClassesCount"));
            Assert.Equal(teachers + 1, Figure(browser, "TotalTeachers"));
            Assert.Equal(students + 1, Figure(browser, "TotalStudents"));
            // NewEnrollments stays at 150 whatever is added.
            Assert.Equal(150, Figure(browser, "NewEnrollments"));
        }

        [Fact]
        public void RunSite_StartedAgainWhileItRuns_Serves()
        {
            // Runs the start script again while the site serves; StartAgain does nothing when the
            // fixture uses an external URL.
            site.StartAgain();
            // The site must still accept logins afterwards.
            Assert.Equal("admin", Admin().Get("/Dashboard/Dashboard.aspx").Label("lblUsername"));
        }
    }
}
