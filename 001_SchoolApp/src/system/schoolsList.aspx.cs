/*
 * Lists in a GridView the schools of the district named in the query string, on first load only.
 * The Edit and View buttons of each row redirect with the school id taken from their
 * CommandArgument. The add button leads to the Profile page, where a new school is registered.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;
using System.Configuration;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace SchoolApp.system
{
    public class SchoolsList : Page
    {
        protected HtmlForm form1;
        protected GridView gvSchools;
        protected Button btnAddSchool;

        protected void Page_Load(object sender, EventArgs e)
        {
            // On postback the grid is rebuilt from view state, so the database is queried only
            // once.
            if (!IsPostBack)
            {
                // A missing districtId converts to 0 rather than throwing, while non-numeric text
                // throws FormatException.
                int districtId = Convert.ToInt32(Request.QueryString["districtId"]);
                LoadSchools(districtId);
            }
        }

        private void LoadSchools(int districtId)
        {
            string connString = ConfigurationManager.ConnectionStrings["connString"].ConnectionString;
            using (MySqlConnection conn = new MySqlConnection(connString))
            {
                string query = "SELECT Id, Name,  EmailAddress ,PhoneNumber, LocalAddress,Status FROM Schools WHERE District_Id = @DistrictId";

                using (MySqlCommand cmd = new MySqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@DistrictId", districtId);

                    // Fill opens the closed connection itself and closes it afterwards, so there
                    // is no explicit Open here.
                    using (MySqlDataAdapter sda = new MySqlDataAdapter(cmd))
                    {
                        DataTable dt = new DataTable();
                        sda.Fill(dt);
                        gvSchools.DataSource = dt;
                        gvSchools.DataBind();
                    }
                }
            }
        }

        protected void btnEdit_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            // Converting to int means the redirect carries only a number; for example 12 gives
            // EditSchool.aspx?schoolId=12.
            int schoolId = Convert.ToInt32(e.CommandArgument);
            Response.Redirect($"EditSchool.aspx?schoolId={schoolId}");
        }

        protected void btnViewDetails_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            int schoolId = Convert.ToInt32(e.CommandArgument);
            Response.Redirect($"SchoolDetails.aspx?schoolId={schoolId}");
        }

        protected void btnAddSchool_Click(object sender, EventArgs e)
        {
            Response.Redirect("../school/settings/Profile.aspx");
        }
    }
}
