/*
 * Lists all districts in a grid and routes its buttons. A per-row command opens the schools list
 * for that district, and the add button opens the district form. The grid is filled from the
 * Districts table on first load only.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;




namespace SchoolApp.system
{
    public partial class DistrictsList : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                LoadDistricts();
            }
        }

        private void LoadDistricts()
        {
            string connString = System.Configuration.ConfigurationManager.ConnectionStrings["connString"].ConnectionString;
            using (MySql.Data.MySqlClient.MySqlConnection conn = new MySql.Data.MySqlClient.MySqlConnection(connString))
            {
                string query = "SELECT Id, Name FROM Districts";
                using (MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand(query, conn))
                {
                    // The adapter opens and closes the connection itself during Fill, so no
                    // explicit Open is needed.
                    using (MySql.Data.MySqlClient.MySqlDataAdapter adapter = new MySql.Data.MySqlClient.MySqlDataAdapter(cmd))
                    {
                        System.Data.DataTable dt = new System.Data.DataTable();
                        adapter.Fill(dt);
                        gvDistricts.DataSource = dt;
                        gvDistricts.DataBind();
                    }
                }
            }
        }

        protected void btnViewSchools_Command(object sender, CommandEventArgs e)
        {
            // CommandArgument is parsed as the district Id; a non-numeric value makes
            // Convert.ToInt32 throw before any redirect.
            int districtId = Convert.ToInt32(e.CommandArgument);
            Response.Redirect($"schoolsList.aspx?districtId={districtId}");
        }

        protected void btnAddDistrict_Click(object sender, EventArgs e)
        {
            Response.Redirect("add-district.aspx");
        }
    }
}
