/*
 * Lists the classes of the session user's school as HTML table rows written into a Literal. Every
 * Page_Load, postbacks included, runs one parameterised MySQL query and appends one row per class.
 * Each row has its names HTML-encoded and a Delete button that carries the numeric class Id.
 */
using System;
using System.Data.SqlClient;
using System.Configuration;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using MySql.Data.MySqlClient;

namespace SchoolApp.school.academics
{
    public class classes : Page
    {
        protected HtmlForm form1;
        protected Literal litRows;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Convert.ToInt32 turns a missing session entry into 0 rather than throwing.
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
                            // Text is built by appending, so rows build up in reader order after
                            // whatever the Literal already held.
                            litRows.Text += "<tr>";
                            litRows.Text += "<td>" + Server.HtmlEncode(Convert.ToString(reader["ClassName"])) + "</td>";
                            litRows.Text += "<td>" + Server.HtmlEncode(Convert.ToString(reader["ShortName"])) + "</td>";
                            litRows.Text += "<td>";
                            // The Id goes through Convert.ToInt32, so only an integer reaches the
                            // onclick script, for example deleteClass(12).
                            litRows.Text += "<button type='button' class='btn btn-danger' onclick='deleteClass(" + Convert.ToInt32(reader["Id"]) + ")'>Delete</button>";
                            litRows.Text += "</td>";
                            litRows.Text += "</tr>";
                        }
                    }
                }
            }
        }

        // Connection string from Web.config
        string connString = ConfigurationManager.ConnectionStrings["connString"].ConnectionString;
    }
}
