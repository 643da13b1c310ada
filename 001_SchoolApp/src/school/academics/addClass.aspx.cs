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
                string className = Request.Form["className"];
                string classShortName = Request.Form["classShortName"];
                int schoolId = Convert.ToInt32(Session["UserSchoolId"]); // Fetch schoolId from the signed-in user's session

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

        // Connection string from Web.config
        string connString = ConfigurationManager.ConnectionStrings["connString"].ConnectionString;
    }
}
