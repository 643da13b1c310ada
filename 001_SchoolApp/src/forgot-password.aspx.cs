using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Web.UI;
using MySql.Data.MySqlClient;

namespace SchoolApp
{
    public partial class forgot_password : System.Web.UI.Page
    {
        string connString = ConfigurationManager.ConnectionStrings["connString"].ConnectionString;

        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void RequestReset_Click(object sender, EventArgs e)
        {
            lblMessage.Text = "";
            // Trimmed so stray spaces around the typed value don't prevent a match.
            string input = txtUsernameOrEmail.Text.Trim();

            using (MySqlConnection conn = new MySqlConnection(connString))
            {
                conn.Open();
                string query = "SELECT Username FROM Users WHERE Email = @input OR Username = @input";
                using (MySqlCommand cmd = new MySqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@input", input);

                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            // Redirect ends the response, and the using blocks close the reader
                            // and connection as it unwinds.
                            string username = reader.GetString(0);
                            // Here you would typically send a reset link via email, 
                            // but for simplicity, we'll just redirect to the password change page.
                            Response.Redirect("set-new.aspx?user=" + username);
                        }
                        else
                        {
                            lblMessage.Text = "User not found.";
                        }
                    }
                }
            }
        }
    }
}
