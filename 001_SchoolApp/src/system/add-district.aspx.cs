/*
 * Saves a new district from the form's name box into Districts, then returns to the districts
 * list. The name is inserted as typed, without trimming, and the redirect runs only if the insert
 * does not throw.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SchoolApp.system
{
    public partial class add_district : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void btnAddDistrict_Click(object sender, EventArgs e)
        {
            string districtName = txtDistrictName.Text;
            string connString = System.Configuration.ConfigurationManager.ConnectionStrings["connString"].ConnectionString;

            using (MySql.Data.MySqlClient.MySqlConnection conn = new MySql.Data.MySqlClient.MySqlConnection(connString))
            {
                string query = "INSERT INTO Districts (Name) VALUES (@DistrictName)";
                using (MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand(query, conn))
                {
                    // Passed as a parameter, so quotes in the name are stored literally and do not
                    // change the SQL.
                    cmd.Parameters.AddWithValue("@DistrictName", districtName);
                    conn.Open();
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
            }

            Response.Redirect("DistrictsList.aspx");
        }
    }
}
