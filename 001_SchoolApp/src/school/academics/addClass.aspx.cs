/*
 * Handles POSTs that add or delete a class for the signed-in user's school and replies with plain
 * text. If the form carries deleteClassId, that class is deleted and the request ends. Otherwise a
 * Classes row is inserted with the posted name, the short name and NOW() for both timestamps.
 * Requests that are not POSTs do nothing and fall through to normal page rendering.
 */
using System;
using System.Data.SqlClient;
using System.Configuration;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using MySql.Data.MySqlClient;

namespace SchoolApp.school.academics
{
    public class addClass : Page
    {
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.HttpMethod == "POST")
            {
                // Request.Form returns null for a field that was not posted, and these values go
                // to the insert unchanged.
                string className = Request.Form["className"];
                string classShortName = Request.Form["classShortName"];
                // Convert.ToInt32 turns a null session value into 0, so a session without a school
                // uses school id 0.
                int schoolId = Convert.ToInt32(Session["UserSchoolId"]); // Fetch schoolId from the signed-in user's session

                if (Request.Form["deleteClassId"] != null) // the Delete button of a class row (classes.aspx), posted by the dashboard's script
                {
                    DeleteClass(Convert.ToInt32(Request.Form["deleteClassId"]), schoolId);
                    Response.Write("Class deleted successfully!");
                    // Response.End is what keeps a delete request from falling through to the
                    // insert below.
                    Response.End();
                }

                using (MySqlConnection conn = new MySqlConnection(connString))
                {
                    conn.Open();
                    string query = "INSERT INTO Classes (ClassName, ShortName, SchoolId, CreatedAt, UpdatedAt) VALUES (@className, @classShortName, @schoolId, NOW(), NOW())";
                    using (MySqlCommand cmd = new MySqlCommand(query, conn))
                    {
                        cmd.Parameters.AddWithValue("@className", className);
                        cmd.Parameters.AddWithValue("@classShortName", classShortName);
                        cmd.Parameters.AddWithValue("@schoolId", schoolId); // Pass schoolId to the query
                        cmd.ExecuteNonQuery();
                    }
                }

                Response.Write("Class added successfully!");
                Response.End(); // End response to prevent further processing
            }
        }

        private void DeleteClass(int classId, int schoolId)
        {
            using (MySqlConnection conn = new MySqlConnection(connString))
            {
                conn.Open();
                // The SchoolId condition limits the delete to the session's school; an id from
                // another school matches no row and deletes nothing.
                string query = "DELETE FROM Classes WHERE Id = @classId AND SchoolId = @schoolId";
                using (MySqlCommand cmd = new MySqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@classId", classId);
                    cmd.Parameters.AddWithValue("@schoolId", schoolId);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        // Connection string from Web.config
        string connString = ConfigurationManager.ConnectionStrings["connString"].ConnectionString;
    }
}
