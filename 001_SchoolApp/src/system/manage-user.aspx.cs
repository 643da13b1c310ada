/*
 * Shows one school's name and users, taking the school from the schoolId query value. On first
 * load LoadSchoolName and LoadUsers fill the label and the grid. Row buttons either open the edit
 * page for a user or delete the user through DeleteUser, which rebinds the grid from the same
 * query value. The add button passes schoolId unchanged to the add-user page.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using MySql.Data.MySqlClient;
using System.Configuration;


namespace SchoolApp.system
{
    public partial class manage_user : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Convert.ToInt32 turns a missing schoolId into 0, so the label and grid stay
                // empty unless a school has Id 0; a non-numeric value throws.
                int schoolId = Convert.ToInt32(Request.QueryString["schoolId"]);
                LoadSchoolName(schoolId);
                LoadUsers(schoolId);
            }
        }

        private void LoadSchoolName(int schoolId)
        {
            string connString = ConfigurationManager.ConnectionStrings["connString"].ConnectionString;
            using (MySqlConnection conn = new MySqlConnection(connString))
            {
                string query = "SELECT Name FROM Schools WHERE Id = @SchoolId";
                using (MySqlCommand cmd = new MySqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@SchoolId", schoolId);
                    conn.Open();
                    // When no school matches, ExecuteScalar returns null, the label text becomes
                    // null, and nothing is shown.
                    lblSchoolName.Text = cmd.ExecuteScalar()?.ToString();
                }
            }
        }

        private void LoadUsers(int schoolId)
        {
            string connString = ConfigurationManager.ConnectionStrings["connString"].ConnectionString;
            using (MySqlConnection conn = new MySqlConnection(connString))
            {
                // Only these six columns reach the grid; password, login code and lock fields are
                // not selected.
                string query = "SELECT Id, Name, Username, Email, Phone, Role FROM Users WHERE SchoolId = @SchoolId";
                using (MySqlCommand cmd = new MySqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@SchoolId", schoolId);
                    using (MySqlDataAdapter adapter = new MySqlDataAdapter(cmd))
                    {
                        DataTable dt = new DataTable();
                        adapter.Fill(dt);
                        gvUsers.DataSource = dt;
                        gvUsers.DataBind();
                    }
                }
            }
        }

        protected void btnAddUser_Click(object sender, EventArgs e)
        {
            // Redirect to Add-new-user.aspx with schoolId in the query string
            Response.Redirect("Add-new-user.aspx?schoolId=" + Request.QueryString["schoolId"]);
        }

        protected void btnEdit_Command(object sender, CommandEventArgs e)
        {
            int userId = Convert.ToInt32(e.CommandArgument);
            Response.Redirect($"EditUser.aspx?userId={userId}");
        }

        /// <summary>
        /// Deletes as soon as the button's command fires; the grid is refreshed inside DeleteUser
        /// rather than here.
        /// </summary>
        protected void btnDelete_Command(object sender, CommandEventArgs e)
        {
            int userId = Convert.ToInt32(e.CommandArgument);
            DeleteUser(userId);
        }

        private void DeleteUser(int userId)
        {
            string connString = ConfigurationManager.ConnectionStrings["connString"].ConnectionString;
            using (MySqlConnection conn = new MySqlConnection(connString))
            {
                string query = "DELETE FROM Users WHERE Id = @UserId";
                using (MySqlCommand cmd = new MySqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@UserId", userId);
                    conn.Open();
                    cmd.ExecuteNonQuery();
                    // Rebinds while the delete's connection is still open; LoadUsers opens a
                    // second connection of its own and reads the school from the query string
                    // again.
                    LoadUsers(Convert.ToInt32(Request.QueryString["schoolId"]));
                }
            }
        }
    }
}
