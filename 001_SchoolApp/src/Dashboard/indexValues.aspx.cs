using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace SchoolApp.Dashboard
{
    public class index : Page
    {
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Set the response content type to JSON
            Response.ContentType = "application/json";

            // Create a JavaScriptSerializer instance for serializing the response
            System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();

            // Mock data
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
            Response.End();
        }

        // Mock methods returning fixed values
        private int GetNewEnrollments()
        {
            return 150; 
        }

        private int GetClasses()
        {
            return 75;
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
            return 250; 
        }

        private int GetTotalTeachers() 
        {
            return 40;
        }

        private decimal GetAmountCollected()
        {
            return 10000M; 
        }

        private decimal GetAmountExpected()
        {
            return 15000M; 
        }
    }
}
