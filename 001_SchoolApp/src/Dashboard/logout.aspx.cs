/*
 * Ends a session. With a user id in session, it sets that user's LoggedIn flag to 0 in Users,
 * clears and abandons the session, and redirects to the login page with a message. With no user
 * id, it only redirects. The update must happen before the session is cleared, because the id is
 * read from it.
 */
using MySql.Data.MySqlClient;
using System;
using System.Configuration;
using System.Web.UI.HtmlControls;

namespace SchoolApp.Dashboard
{
    public class logout : System.Web.UI.Page
    {
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (Session["UserId"] != null)
            {
                // The cast needs the session to hold a boxed int; any other stored type throws
                // here.
                int userId = (int)Session["UserId"];

                SetUserLoggedOut(userId);

                Session.Clear();
                Session.Abandon();

                Response.Redirect("/login.aspx?message=You have been logged out.");
            }
            else
            {
                Response.Redirect("/login.aspx");
            }
        }

        private void SetUserLoggedOut(int userId)
        {
            // connString is an instance field initialised from Web.config when the page object is
            // created.
            using (MySqlConnection conn = new MySqlConnection(connString))
            {
                conn.Open();
                string query = "UPDATE Users SET LoggedIn = 0 WHERE Id = @userId";
                using (MySqlCommand cmd = new MySqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@userId", userId);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        // Connection string from Web.config
        string connString = ConfigurationManager.ConnectionStrings["connString"].ConnectionString;
    }
}
