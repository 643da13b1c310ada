/*
 * Saves a new level into Levels, with its full and short names taken as typed from the form, then
 * returns to the level list. If the insert throws, the exception propagates and no redirect
 * happens.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
namespace SchoolApp.system
{
    public partial class add_level : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
        protected void btnAddLevel_Click(object sender, EventArgs e)
        {
            string levelName = txtLevelName.Text;
            string shortName = txtShortName.Text;
            string connString = System.Configuration.ConfigurationManager.ConnectionStrings["connString"].ConnectionString;

            using (MySql.Data.MySqlClient.MySqlConnection conn = new MySql.Data.MySqlClient.MySqlConnection(connString))
            {
                string query = "INSERT INTO Levels (LevelName, ShortName) VALUES (@LevelName, @ShortName)";
                using (MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand(query, conn))
                {
                    // No length or emptiness check runs before the insert; both values are bound
                    // as parameters.
                    cmd.Parameters.AddWithValue("@LevelName", levelName);
                    cmd.Parameters.AddWithValue("@ShortName", shortName);
                    conn.Open();
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
            }

            Response.Redirect("LevelList.aspx");
        }

    }
}
