/*
 * Shows the Levels table in a grid and handles its row commands. Edit sends the chosen Id to the
 * edit page. Delete removes the row through DeleteLevel, rebinds, and redirects back to this page.
 * The grid loads on the first request, and the add button leads to the level form.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SchoolApp.system
{
    public partial class LevelList : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                LoadLevels();
            }
        }

        private void LoadLevels()
        {
            string connString = System.Configuration.ConfigurationManager.ConnectionStrings["connString"].ConnectionString;
            using (MySql.Data.MySqlClient.MySqlConnection conn = new MySql.Data.MySqlClient.MySqlConnection(connString))
            {
                string query = "SELECT Id, LevelName, ShortName FROM Levels";
                using (MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand(query, conn))
                {
                    // Fill opens and closes the connection itself; an empty table still binds and
                    // leaves the grid with no rows.
                    using (MySql.Data.MySqlClient.MySqlDataAdapter adapter = new MySql.Data.MySqlClient.MySqlDataAdapter(cmd))
                    {
                        System.Data.DataTable dt = new System.Data.DataTable();
                        adapter.Fill(dt);
                        gvLevels.DataSource = dt;
                        gvLevels.DataBind();
                    }
                }
            }
        }

        protected void btnAddLevel_Click(object sender, EventArgs e)
        {
            Response.Redirect("add-level.aspx");
        }

        /// <summary>
        /// Dispatches on CommandName with exact, case-sensitive comparisons, and any other command
        /// name is ignored. Both branches parse CommandArgument as the level Id, and a non-numeric
        /// value throws.
        /// </summary>
        protected void gvLevels_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName == "Edit")
            {
                int levelId = Convert.ToInt32(e.CommandArgument);
                Response.Redirect($"EditLevel.aspx?levelId={levelId}");
            }
            else if (e.CommandName == "Delete")
            {
                int levelId = Convert.ToInt32(e.CommandArgument);
                DeleteLevel(levelId);
                // Rebinds from the table after the delete, before the redirect below replaces the
                // response.
                LoadLevels();
                Response.Redirect("LevelList.aspx"); // ends the request: the rebound grid has no row left for its own Delete command
            }
        }

        private void DeleteLevel(int levelId)
        {
            string connString = System.Configuration.ConfigurationManager.ConnectionStrings["connString"].ConnectionString;
            using (MySql.Data.MySqlClient.MySqlConnection conn = new MySql.Data.MySqlClient.MySqlConnection(connString))
            {
                // Removes at most the row with that exact Id; an Id that no longer exists affects
                // no rows and raises no error.
                string query = "DELETE FROM Levels WHERE Id = @Id";
                using (MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@Id", levelId);
                    conn.Open();
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
            }
        }
    }
}
