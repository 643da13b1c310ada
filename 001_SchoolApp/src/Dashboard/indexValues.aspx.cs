using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Configuration;
using MySql.Data.MySqlClient;

namespace SchoolApp.Dashboard
{
    /// <summary>
    /// JSON endpoint for the dashboard figures. Only the class, student and teacher counts are read
    /// from the database, always for the school held in session.
    /// </summary>
    public class index : Page
    {
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Set the response content type to JSON
            Response.ContentType = "application/json";

            // Create a JavaScriptSerializer instance for serializing the response
            System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();

            // The classes, students and teachers of the session's school counted from the tables; the other figures are mock data
            var data = new
            {
                NewEnrollments = this.GetNewEnrollments(),
                ClassesCount = this.GetClasses(),
                ParentsRegistered = this.GetParentsRegistered(),
                PendingAdmissions = this.GetPendingAdmissions(),
                TotalStudents = this.GetTotalStudents(),
                TotalTeachers = this.GetTotalTeachers(),
                AmountCollected = this.GetAmountCollected(),
                AmountExpected = this.GetAmountExpected(),
                AmountRemaining = this.GetAmountExpected() - this.GetAmountCollected(),
                AdmissionMonths = new string[] { "Jan", "Feb", "Mar", "Apr", "May" },
                AdmissionDataPoints = new int[] { 12, 19, 3, 5, 15 }
            };

            // Serialize the data into JSON format and send the response
            Response.Write(serializer.Serialize(data));
            // Ending the response here stops the page markup from being written after the JSON, so
            // the client receives the JSON alone.
            Response.End();
        }

        // Mock methods returning fixed values (no table of the site holds these figures), except GetClasses,
        // GetTotalStudents and GetTotalTeachers, which count the rows of the session's school
        private int GetNewEnrollments()
        {
            return 150; 
        }

        private int GetClasses()
        {
            return CountForSchool("SELECT COUNT(*) FROM Classes WHERE SchoolId = @schoolId");
        }

        private int GetParentsRegistered()
        {
            return 30; 
        }

        private int GetPendingAdmissions()
        {
            return 20; 
        }

        private int GetTotalStudents()
        {
            return CountForSchool("SELECT COUNT(*) FROM Students WHERE SchoolId = @schoolId");
        }

        private int GetTotalTeachers() 
        {
            // Only users with the role Teacher or Class Teacher are counted. Users with any other
            // role are left out.
            return CountForSchool("SELECT COUNT(*) FROM Users WHERE SchoolId = @schoolId AND Role IN ('Teacher', 'Class Teacher')");
        }

        private decimal GetAmountCollected()
        {
            return 10000M; 
        }

        private decimal GetAmountExpected()
        {
            // In Page_Load, AmountRemaining is this minus GetAmountCollected: 15000 - 10000 =
            // 5000.
            return 15000M; 
        }

        private int CountForSchool(string query)
        {
            string connString = ConfigurationManager.ConnectionStrings["connString"].ConnectionString;
            using (MySqlConnection conn = new MySqlConnection(connString))
            {
                using (MySqlCommand cmd = new MySqlCommand(query, conn))
                {
                    // A missing session value converts to 0, so the counts are then taken for
                    // SchoolId 0.
                    cmd.Parameters.AddWithValue("@schoolId", Convert.ToInt32(Session["UserSchoolId"]));
                    conn.Open();
                    // COUNT(*) always returns exactly one row, even with no matches.
                    // Convert.ToInt32 narrows the count to int.
                    return Convert.ToInt32(cmd.ExecuteScalar());
                }
            }
        }
    }
}
