/*
 * Creates a user for a chosen school. On first load LoadSchools binds all schools into ddlSchool.
 * On submit, btnAddUser_Click reads the form, hashes the password, and maps the role to a short
 * code with GetRoleShort. It then builds a login code from that short code, the school's code and
 * a count of existing matching login codes, inserts the row with fixed defaults, and redirects to
 * the school's user list. GetSchoolCode and GetUserCount each open their own connection before the
 * insert runs.
 */
using System;
using MySql.Data.MySqlClient;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;

namespace SchoolApp.system
{
    public partial class Add_new_user : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Bound only on the first request, so a postback does not rebind the list and reset
            // the chosen school.
            if (!IsPostBack)
            {
                LoadSchools();
            }
        }

        private void LoadSchools()
        {
            string connString = ConfigurationManager.ConnectionStrings["connString"].ConnectionString;
            using (MySqlConnection conn = new MySqlConnection(connString))
            {
                string query = "SELECT Id, Name, SchoolCode FROM Schools";
                using (MySqlCommand cmd = new MySqlCommand(query, conn))
                {
                    conn.Open();
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        // Binds straight from the open reader; DataBind reads it to the end while
                        // the connection is still open inside the using block.
                        ddlSchool.DataSource = reader;
                        ddlSchool.DataTextField = "Name";
                        ddlSchool.DataValueField = "Id";
                        ddlSchool.DataBind();
                    }
                }
            }

            // Inserted after DataBind because binding replaces the item list; the placeholder then
            // sits at index 0, ahead of every school.
            ddlSchool.Items.Insert(0, new ListItem("Select School", ""));
        }

        protected void btnAddUser_Click(object sender, EventArgs e)
        {

            string name = txtName.Text;
            string username = txtUsername.Text;
            string email = txtEmail.Text;
            string phone = txtPhone.Text;
            // Stored in the same lowercase SHA-256 hex form that the login page compares against.
            string password = HashPassword(txtPassword.Text);
            string role = ddlRole.SelectedValue;

            string roleShort = GetRoleShort(role);
            // Computed before the insert from rows already present, so the new user is not counted
            // in its own number.
            string loginCode = GenerateLoginCode(roleShort);

            string connString = ConfigurationManager.ConnectionStrings["connString"].ConnectionString;
            using (MySqlConnection conn = new MySqlConnection(connString))
            {
                // New accounts start Active, logged out, with no last login, zero failed attempts
                // and unlocked, matching the columns the login page reads and updates.
                string query = "INSERT INTO Users (SchoolId, Name, Username, Email, Phone, Password, Role, RoleShort, LoginCode, Status, LoggedIn, LastLogin, Attempts, Locked) " +
                               "VALUES (@SchoolId, @Name, @Username, @Email, @Phone, @Password, @Role, @RoleShort, @LoginCode, 'Active', 0, NULL, 0, 0)";
                using (MySqlCommand cmd = new MySqlCommand(query, conn))
                {
                    // SelectedValue is the school Id, because LoadSchools bound the Id column as
                    // the DataValueField.
                    cmd.Parameters.AddWithValue("@SchoolId", ddlSchool.SelectedValue);
                    cmd.Parameters.AddWithValue("@Name", name);
                    cmd.Parameters.AddWithValue("@Username", username);
                    cmd.Parameters.AddWithValue("@Email", email);
                    cmd.Parameters.AddWithValue("@Phone", phone);
                    cmd.Parameters.AddWithValue("@Password", password);
                    cmd.Parameters.AddWithValue("@Role", role);
                    cmd.Parameters.AddWithValue("@RoleShort", roleShort);
                    cmd.Parameters.AddWithValue("@LoginCode", loginCode);

                    conn.Open();
                    try
                    {
                        cmd.ExecuteNonQuery();
                        // Show toast via script
                        ScriptManager.RegisterStartupScript(this, this.GetType(), "showToast", "showToast('success', 'User added successfully.');", true);
                        Response.Redirect("manage-user.aspx?schoolId=" + ddlSchool.SelectedValue);
                    }
                    catch (Exception ex)
                    {
                        // Show toast via script on error
                        ScriptManager.RegisterStartupScript(this, this.GetType(), "showToast", "showToast('error', 'Failed to add user: " + HttpUtility.JavaScriptStringEncode(ex.Message) + "');", true);
                    }
                }
            }
        }

        private string HashPassword(string password)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                byte[] bytes = Encoding.UTF8.GetBytes(password);
                byte[] hashBytes = sha256.ComputeHash(bytes);
                StringBuilder builder = new StringBuilder();
                foreach (byte b in hashBytes)
                {
                    builder.Append(b.ToString("x2"));
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// Maps the role text from ddlRole to the code that prefixes login codes and fills
        /// RoleShort; any other value maps to UNKNOWN.
        /// </summary>
        private string GetRoleShort(string role)
        {
            switch (role)
            {
                case "Director": return "DIR";
                case "Headteacher": return "HM";
                case "Director of Studies": return "DOS";
                case "Class Teacher": return "CT";
                case "Bursar": return "BUR";
                case "Secretary": return "SEC";
                case "Teacher": return "TR";
                default: return "UNKNOWN";
            }
        }

        /// <summary>
        /// Builds roleShort, then count + 1, then a dot, then schoolCode. For example, with TR,
        /// school code ABC and two existing TR codes ending in .ABC, the result is TR3.ABC.
        /// </summary>
        private string GenerateLoginCode(string roleShort)
        {
            string schoolCode = GetSchoolCode(ddlSchool.SelectedValue);
            int userCount = GetUserCount(roleShort, schoolCode);
            return $"{roleShort}{userCount + 1}.{schoolCode}";
        }

        private string GetSchoolCode(string schoolId)
        {
            // Stays empty when no school has the given Id, so the login code then ends in a bare
            // dot.
            string schoolCode = string.Empty;
            string connString = ConfigurationManager.ConnectionStrings["connString"].ConnectionString;
            using (MySqlConnection conn = new MySqlConnection(connString))
            {
                string query = "SELECT SchoolCode FROM Schools WHERE Id = @SchoolId";
                using (MySqlCommand cmd = new MySqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@SchoolId", schoolId);
                    conn.Open();
                    object result = cmd.ExecuteScalar();
                    if (result != null)
                    {
                        schoolCode = result.ToString();
                    }
                }
            }
            return schoolCode;
        }

        /// <summary>
        /// Counts users whose RoleShort matches and whose LoginCode starts with the short code and
        /// ends with a dot plus the school code. In LIKE, % matches any run of characters, and an
        /// underscore in the school code would also act as a single-character wildcard.
        /// </summary>
        private int GetUserCount(string roleShort, string schoolCode)
        {
            int count = 0;
            string connString = ConfigurationManager.ConnectionStrings["connString"].ConnectionString;
            using (MySqlConnection conn = new MySqlConnection(connString))
            {
                string query = "SELECT COUNT(*) FROM Users WHERE RoleShort = @RoleShort AND LoginCode LIKE @LoginCodePattern";
                using (MySqlCommand cmd = new MySqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@RoleShort", roleShort);
                    cmd.Parameters.AddWithValue("@LoginCodePattern", roleShort + "%." + schoolCode);
                    conn.Open();
                    // COUNT(*) always returns one row, so ExecuteScalar yields a number, 0 when no
                    // users match.
                    count = Convert.ToInt32(cmd.ExecuteScalar());
                }
            }
            return count;
        }
    }
}
