/*
 * Loads one Users row, picked by the userId query value, into four text boxes on the first
 * request, saves them back on Save, then returns to manage-user for that user's school. The school
 * id is carried from the load to the save in ViewState.
 */
using System;
using MySql.Data.MySqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;

namespace SchoolApp.system
{
    // Edits the user manage-user's Edit button opens (?userId=), as Add-new-user adds one; the school, role
    // (the login code is built from them) and password stay as they are
    public partial class EditUser : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Only outside postbacks, so the click handler reads what the user typed rather
                // than freshly reloaded values.
                LoadUser();
            }
        }

        private void LoadUser()
        {
            string connString = ConfigurationManager.ConnectionStrings["connString"].ConnectionString;
            using (MySqlConnection conn = new MySqlConnection(connString))
            {
                string query = "SELECT SchoolId, Name, Username, Email, Phone FROM Users WHERE Id = @UserId";
                using (MySqlCommand cmd = new MySqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@UserId", Request.QueryString["userId"]);
                    conn.Open();
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            // Kept in ViewState, which round-trips with the page, because the
                            // click handler needs it for the redirect and the form has no field
                            // for it; if no row is read it is never set and the redirect ends in
                            // "schoolId=".
                            ViewState["SchoolId"] = reader.GetInt32("SchoolId");
                            txtName.Text = reader.GetString("Name");
                            txtUsername.Text = reader.GetString("Username");
                            txtEmail.Text = reader.GetString("Email");
                            txtPhone.Text = reader.GetString("Phone");
                        }
                    }
                }
            }
        }

        protected void btnSaveUser_Click(object sender, EventArgs e)
        {
            string connString = ConfigurationManager.ConnectionStrings["connString"].ConnectionString;
            using (MySqlConnection conn = new MySqlConnection(connString))
            {
                // Only the four form fields are written; the WHERE uses the userId still present
                // in the postback URL.
                string query = "UPDATE Users SET Name = @Name, Username = @Username, Email = @Email, Phone = @Phone WHERE Id = @UserId";
                using (MySqlCommand cmd = new MySqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@Name", txtName.Text);
                    cmd.Parameters.AddWithValue("@Username", txtUsername.Text);
                    cmd.Parameters.AddWithValue("@Email", txtEmail.Text);
                    cmd.Parameters.AddWithValue("@Phone", txtPhone.Text);
                    cmd.Parameters.AddWithValue("@UserId", Request.QueryString["userId"]);
                    conn.Open();
                    cmd.ExecuteNonQuery();
                }
            }

            Response.Redirect("manage-user.aspx?schoolId=" + ViewState["SchoolId"]);
        }
    }
}
