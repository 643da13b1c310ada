/*
 * Shows the signed-in user's own record from the MySQL Users table in read-only labels and sends
 * the two buttons to other pages. On the first load, LoadUserProfile compares the id in the query
 * string with the UserId held in session. No session sends the visitor to login, a different id
 * sends them to the dashboard, and a match reads one row into the labels. Edit passes the same
 * query id on to the edit page.
 */
using System;
using System.Configuration;
using MySql.Data.MySqlClient;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace SchoolApp.Dashboard.user
{
    public class my_profile : Page
    {
        protected HtmlForm form1;
        protected Label lblName;
        protected Label lblUsername;
        protected Label lblEmail;
        protected Label lblPhone;
        protected Label lblRole;
        protected Label lblCreated;
        protected Label lblUpdated;
        protected Button btnEdit;
        protected Button btnBack;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Button postbacks skip the database read, because both handlers redirect anyway.
            if (!IsPostBack)
            {
                LoadUserProfile();
            }
        }

        private void LoadUserProfile()
        {
            string userId = Request.QueryString["id"];

            // Session is checked first, so the ToString call below never runs on a missing entry.
            if (Session["UserId"] == null)
            {
                Response.Redirect("../../login.aspx");
            }
            else if (userId == Session["UserId"].ToString())
            {
                // Reached only when the two ids match as text: ?id=7 with session 7 loads the
                // profile, but ?id=07 fails the string comparison and goes to the dashboard.
                using (MySqlConnection conn = new MySqlConnection(connString))
                {
                    conn.Open();
                    string query = "SELECT Name, Username, Email, Phone, Role, Created, Updated FROM Users WHERE Id = @id";

                    using (MySqlCommand cmd = new MySqlCommand(query, conn))
                    {
                        // Binding the query-string text as a parameter keeps it out of the SQL
                        // text.
                        cmd.Parameters.AddWithValue("@id", userId);

                        using (MySqlDataReader reader = cmd.ExecuteReader())
                        {
                            // Only the first matching row is read, and if no row matches, the
                            // labels are left unchanged.
                            if (reader.Read())
                            {
                                lblName.Text = reader.GetString("Name");
                                lblUsername.Text = reader.GetString("Username");
                                lblEmail.Text = reader.GetString("Email");
                                lblPhone.Text = reader.GetString("Phone");
                                lblRole.Text = reader.GetString("Role");
                                // The "g" format gives the current culture's short date plus short
                                // time.
                                lblCreated.Text = reader.GetDateTime("Created").ToString("g");
                                lblUpdated.Text = reader.GetDateTime("Updated").ToString("g");
                            }
                        }
                    }
                }
            }
            else
            {
                Response.Redirect("../Dashboard.aspx");
            }
        }

        /// <summary>
        /// Forwards the raw query id unchanged, so the edit page receives the same id that
        /// LoadUserProfile checked against session.
        /// </summary>
        protected void btnEdit_Click(object sender, EventArgs e)
        {
            // Redirect to an edit profile page
            Response.Redirect("edit-profile.aspx?id=" + Request.QueryString["id"]);
        }

        protected void btnBack_Click(object sender, EventArgs e)
        {
            // Go back to the previous page
            Response.Redirect("../Dashboard.aspx");
        }

        // Connection string from Web.config
        string connString = ConfigurationManager.ConnectionStrings["connString"].ConnectionString;
    }
}
