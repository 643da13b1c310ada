/*
 * Loads one row of Levels, picked by the levelId query value, into the two text boxes on the first
 * request, and writes the boxes back to the same row when Save is clicked, then returns to
 * LevelList. The load runs only outside postbacks, so on Save the boxes still hold what the user
 * typed when the click handler reads them.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
namespace SchoolApp.system
{
    // Edits the level LevelList's Edit button opens (?levelId=), as add-level adds one
    public partial class EditLevel : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                LoadLevel();
            }
        }

        private void LoadLevel()
        {
            string connString = System.Configuration.ConfigurationManager.ConnectionStrings["connString"].ConnectionString;
            using (MySql.Data.MySqlClient.MySqlConnection conn = new MySql.Data.MySqlClient.MySqlConnection(connString))
            {
                string query = "SELECT LevelName, ShortName FROM Levels WHERE Id = @Id";
                using (MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand(query, conn))
                {
                    // The query-string text is passed as a parameter, not spliced into the SQL;
                    // when no row has that Id, Read returns false and both boxes stay as the
                    // markup left them.
                    cmd.Parameters.AddWithValue("@Id", Request.QueryString["levelId"]);
                    conn.Open();
                    using (MySql.Data.MySqlClient.MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            txtLevelName.Text = reader.GetString("LevelName");
                            txtShortName.Text = reader.GetString("ShortName");
                        }
                    }
                }
            }
        }

        protected void btnSaveLevel_Click(object sender, EventArgs e)
        {
            string levelName = txtLevelName.Text;
            string shortName = txtShortName.Text;
            string connString = System.Configuration.ConfigurationManager.ConnectionStrings["connString"].ConnectionString;

            using (MySql.Data.MySqlClient.MySqlConnection conn = new MySql.Data.MySqlClient.MySqlConnection(connString))
            {
                string query = "UPDATE Levels SET LevelName = @LevelName, ShortName = @ShortName WHERE Id = @Id";
                using (MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@LevelName", levelName);
                    cmd.Parameters.AddWithValue("@ShortName", shortName);
                    // The postback goes to the same URL, so ?levelId= is still present and picks
                    // the row that was loaded.
                    cmd.Parameters.AddWithValue("@Id", Request.QueryString["levelId"]);
                    conn.Open();
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
            }

            // Reached only after the update has run, so LevelList shows the saved names.
            Response.Redirect("LevelList.aspx");
        }

    }
}
