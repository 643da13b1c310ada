/*
 * Lets a signed-in user edit the name, username, email and phone of their own row in the MySQL
 * Users table. Page_Load guards every request, postbacks included: with no session user it
 * redirects to login, and when the id query value differs from the session UserId it redirects to
 * the dashboard. Only the first, non-postback request fills the boxes. Save writes the boxes back
 * under the same id and returns to my-profile, while Back returns without saving.
 */
using System;
using System.Configuration;
using MySql.Data.MySqlClient;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace SchoolApp.Dashboard.user
{
    // Edits the profile my-profile shows (?id=): the fields it shows that are the user's own
    public class edit_profile : Page
    {
        /// <summary>
        /// These fields are bound by ASP.NET to the markup controls with the same IDs, so renaming
        /// one needs the same change in the markup.
        /// </summary>
        protected HtmlForm form1;
        protected TextBox txtName;
        protected TextBox txtUsername;
        protected TextBox txtEmail;
        protected TextBox txtPhone;
        protected Button btnSave;
        protected Button btnBack;

        /// <summary>
        /// The id check compares strings, so a query id of "07" does not match a session UserId of
        /// 7.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Only the signed-in user's own profile is loaded or saved
            if (Session["UserId"] == null)
            {
                Response.Redirect("../../login.aspx");
            }
            else if (Request.QueryString["id"] != Session["UserId"].ToString())
            {
                Response.Redirect("../Dashboard.aspx");
            }
            else if (!IsPostBack)
            {
                // Loading only on the first request keeps the database values from overwriting the
                // posted edits before btnSave_Click reads them.
                LoadUserProfile();
            }
        }

        private void LoadUserProfile()
        {
            string userId = Request.QueryString["id"];

            if (!string.IsNullOrEmpty(userId))
            {
                using (MySqlConnection conn = new MySqlConnection(connString))
                {
                    conn.Open();
                    string query = "SELECT Name, Username, Email, Phone FROM Users WHERE Id = @id";

                    using (MySqlCommand cmd = new MySqlCommand(query, conn))
                    {
                        cmd.Parameters.AddWithValue("@id", userId);

                        using (MySqlDataReader reader = cmd.ExecuteReader())
                        {
                            // Only the first row is read; when no row matches, the boxes stay
                            // empty.
                            if (reader.Read())
                            {
                                txtName.Text = reader.GetString("Name");
                                txtUsername.Text = reader.GetString("Username");
                                txtEmail.Text = reader.GetString("Email");
                                txtPhone.Text = reader.GetString("Phone");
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

        protected void btnSave_Click(object sender, EventArgs e)
        {
            using (MySqlConnection conn = new MySqlConnection(connString))
            {
                conn.Open();
                // All four columns take the box text as it stands, empty text included.
                string query = "UPDATE Users SET Name = @name, Username = @username, Email = @email, Phone = @phone WHERE Id = @id";

                using (MySqlCommand cmd = new MySqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@name", txtName.Text);
                    cmd.Parameters.AddWithValue("@username", txtUsername.Text);
                    cmd.Parameters.AddWithValue("@email", txtEmail.Text);
                    cmd.Parameters.AddWithValue("@phone", txtPhone.Text);
                    cmd.Parameters.AddWithValue("@id", Request.QueryString["id"]);
                    cmd.ExecuteNonQuery();
                }
            }

            // Redirect ends the response here, so nothing after it runs and the page is not
            // rendered again.
            Response.Redirect("my-profile.aspx?id=" + Request.QueryString["id"]);
        }

        protected void btnBack_Click(object sender, EventArgs e)
        {
            // Go back to the profile
            Response.Redirect("my-profile.aspx?id=" + Request.QueryString["id"]);
        }

        // Connection string from Web.config
        string connString = ConfigurationManager.ConnectionStrings["connString"].ConnectionString;
    }
}
