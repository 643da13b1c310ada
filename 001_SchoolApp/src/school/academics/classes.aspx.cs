using System;
using System.Data.SqlClient;
using System.Configuration;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using MySql.Data.MySqlClient;

namespace SchoolApp.school.academics
{
    /// <summary>
    /// Writes the session school's classes as table rows straight into the response, before the
    /// page markup renders.
    /// </summary>
    public class classes : Page
    {
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            int schoolId = Convert.ToInt32(Session["UserSchoolId"]);

            using (MySqlConnection conn = new MySqlConnection(connString))
            {
                conn.Open();
                string query = "SELECT Id, ClassName, ShortName FROM Classes WHERE SchoolId = @schoolId";
                using (MySqlCommand cmd = new MySqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@schoolId", schoolId);
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            Response.Write("<tr>");
                            // Class names are HTML-encoded because they come from form input when
                            // the class is added.
                            Response.Write("<td>" + Server.HtmlEncode(Convert.ToString(reader["ClassName"])) + "</td>");
                            Response.Write("<td>" + Server.HtmlEncode(Convert.ToString(reader["ShortName"])) + "</td>");
                            Response.Write("<td>");
                            // Converting the Id to int means only a plain number is placed inside
                            // the inline onclick call.
                            Response.Write("<button type='button' class='btn btn-danger' onclick='deleteClass(" + Convert.ToInt32(reader["Id"]) + ")'>Delete</button>");
                            Response.Write("</td>");
                            Response.Write("</tr>");
                        }
                    }
                }
            }
        }

        // Connection string from Web.config
        string connString = ConfigurationManager.ConnectionStrings["connString"].ConnectionString;
    }
}
