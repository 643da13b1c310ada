/*
 * Server-control form that adds a class to the signed-in user's school. The button handler trims
 * both text boxes and requires both to be non-empty. It then inserts a Classes row with the
 * session's school id and shows the outcome in lblMessage.
 */
using MySql.Data.MySqlClient;
using System;
using System.Configuration;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace SchoolApp.school.academics
{
    public class new_class : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected TextBox txtClassName;
        protected TextBox txtShortName;
        protected Button btnAddClass;
        protected Label lblMessage;

        protected void btnAddClass_Click(object sender, EventArgs e)
        {
            string className = txtClassName.Text.Trim();
            string shortName = txtShortName.Text.Trim();
            // A null session value converts to 0 rather than throwing.
            int schoolId = Convert.ToInt32(Session["UserSchoolId"]);

            // Input of only spaces becomes empty after Trim, so it counts as missing and nothing
            // is inserted.
            if (!string.IsNullOrEmpty(className) && !string.IsNullOrEmpty(shortName))
            {
                using (MySqlConnection conn = new MySqlConnection(connString))
                {
                    conn.Open();
                    string query = "INSERT INTO Classes (ClassName, ShortName, SchoolId) VALUES (@className, @shortName, @schoolId)";
                    using (MySqlCommand cmd = new MySqlCommand(query, conn))
                    {
                        cmd.Parameters.AddWithValue("@className", className);
                        cmd.Parameters.AddWithValue("@shortName", shortName);
                        cmd.Parameters.AddWithValue("@schoolId", schoolId);
                        int result = cmd.ExecuteNonQuery();
                        // ExecuteNonQuery returns the affected row count; one inserted row gives
                        // 1, which shows the success message.
                        lblMessage.Text = result > 0 ? "Class added successfully!" : "Error adding class.";
                    }
                }
            }
            else
            {
                lblMessage.Text = "Please fill in all fields.";
            }
        }

        // Connection string from Web.config
        string connString = ConfigurationManager.ConnectionStrings["connString"].ConnectionString;
    }
}
