/*
 * Edits one Schools row, picked by the schoolId query value, using the school form and district
 * and level lists of its base page. On the first request the base load fills the lists, then
 * LoadSchool copies the row into the form and selects its district and level. Save checks both
 * list choices and any uploaded logo, stores the file under ~/img/logos, updates the row and goes
 * back to the school list of the chosen district.
 */
using System;
using MySql.Data.MySqlClient;
using System.Configuration;
using System.Web.UI;

namespace SchoolApp.system
{
    // Edits the school schoolsList's Edit button opens (?schoolId=), with the form and lists of school/settings/Profile,
    // which adds one; the logo stays as it is unless a new one is uploaded
    public class EditSchool : school.settings.Profile
    {
        // Profile's Page_Load fills the district and level lists; the school is chosen in them after
        protected override void OnLoad(EventArgs e)
        {
            // Must come first: a drop-down's SelectedValue only matches an item the list already
            // holds, and the lists are filled by the base load.
            base.OnLoad(e);
            if (!IsPostBack)
            {
                LoadSchool();
            }
        }

        private void LoadSchool()
        {
            string connString = ConfigurationManager.ConnectionStrings["connString"].ConnectionString;
            using (MySqlConnection conn = new MySqlConnection(connString))
            {
                string query = "SELECT Name, EmailAddress, District_Id, LocalAddress, PhoneNumber, ExamCenterNumber, ThemeColor, Website, HeadTeacher, Motto, Level_Id FROM Schools WHERE Id = @SchoolId";
                using (MySqlCommand cmd = new MySqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@SchoolId", Request.QueryString["schoolId"]);
                    conn.Open();
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            // Convert.ToString turns a NULL column (DBNull) into an empty string,
                            // so missing values show as blank boxes.
                            txtSchoolName.Text = Convert.ToString(reader["Name"]);
                            txtEmail.Text = Convert.ToString(reader["EmailAddress"]);
                            ddlDistrict.SelectedValue = Convert.ToString(reader["District_Id"]);
                            txtAddress.Text = Convert.ToString(reader["LocalAddress"]);
                            txtPhoneNumber.Text = Convert.ToString(reader["PhoneNumber"]);
                            txtExamCenterNumber.Text = Convert.ToString(reader["ExamCenterNumber"]);
                            ddlLevel.SelectedValue = Convert.ToString(reader["Level_Id"]);
                            txtThemeColor.Text = Convert.ToString(reader["ThemeColor"]);
                            txtWebsite.Text = Convert.ToString(reader["Website"]);
                            txtHeadTeacher.Text = Convert.ToString(reader["HeadTeacher"]);
                            txtMotto.Text = Convert.ToString(reader["Motto"]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Declared with new, so it hides Profile's handler of the same name instead of overriding
        /// it.
        /// </summary>
        protected new void btnSaveSchool_Click(object sender, EventArgs e)
        {
            int districtId;
            // If either list's value is not a whole number, the click ends with nothing saved and
            // no redirect.
            if (!int.TryParse(ddlDistrict.SelectedValue, out districtId)) return;
            int levelId;
            if (!int.TryParse(ddlLevel.SelectedValue, out levelId)) return;
            string logoPath = null;

            if (fuLogo.HasFile)
            {
                // Lower-cased first, so "Crest.PNG" passes the check as ".png"; any other
                // extension ends the click before a file or row is written.
                string extension = System.IO.Path.GetExtension(fuLogo.FileName).ToLowerInvariant();
                if (extension != ".png" && extension != ".jpg" && extension != ".jpeg" && extension != ".gif" && extension != ".bmp" && extension != ".webp") return;
                // A new GUID in "N" form (32 hex digits, no hyphens) plus the extension, so
                // uploads do not overwrite each other's files.
                string fileName = Guid.NewGuid().ToString("N") + extension;
                string directory = Server.MapPath("~/img/logos/");
                // The app-relative path, not the disk path, is what goes into the Logo column.
                logoPath = "~/img/logos/" + fileName;

                if (!System.IO.Directory.Exists(directory))
                {
                    System.IO.Directory.CreateDirectory(directory);
                }

                // Written before the row is updated, so the file exists by the time its path is
                // stored.
                fuLogo.SaveAs(directory + fileName);
            }

            string connString = ConfigurationManager.ConnectionStrings["connString"].ConnectionString;

            using (MySqlConnection conn = new MySqlConnection(connString))
            {
                // COALESCE keeps the stored Logo when @Logo is NULL, which is the case whenever no
                // file was uploaded; every other column takes the form's value.
                string query = "UPDATE Schools SET Name = @Name, EmailAddress = @Email, District_Id = @DistrictId, LocalAddress = @Address, PhoneNumber = @PhoneNumber, " +
                               "ExamCenterNumber = @ExamCenterNumber, ThemeColor = @ThemeColor, Website = @Website, HeadTeacher = @HeadTeacher, Motto = @Motto, " +
                               "Logo = COALESCE(@Logo, Logo), Level_Id = @LevelId WHERE Id = @SchoolId";

                using (MySqlCommand cmd = new MySqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@Name", txtSchoolName.Text);
                    cmd.Parameters.AddWithValue("@Email", txtEmail.Text);
                    cmd.Parameters.AddWithValue("@DistrictId", districtId);
                    cmd.Parameters.AddWithValue("@Address", txtAddress.Text);
                    cmd.Parameters.AddWithValue("@PhoneNumber", txtPhoneNumber.Text);
                    cmd.Parameters.AddWithValue("@ExamCenterNumber", txtExamCenterNumber.Text);
                    cmd.Parameters.AddWithValue("@ThemeColor", txtThemeColor.Text);
                    cmd.Parameters.AddWithValue("@Website", txtWebsite.Text);
                    cmd.Parameters.AddWithValue("@HeadTeacher", txtHeadTeacher.Text);
                    cmd.Parameters.AddWithValue("@Motto", txtMotto.Text);
                    // The cast to object lets ?? fall back to DBNull.Value, which is sent as NULL
                    // for COALESCE to skip.
                    cmd.Parameters.AddWithValue("@Logo", (object)logoPath ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@LevelId", levelId);
                    cmd.Parameters.AddWithValue("@SchoolId", Request.QueryString["schoolId"]);

                    conn.Open();
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
            }

            // Returns to the list of the district just saved, which may differ from the school's
            // district before the edit.
            Response.Redirect("schoolsList.aspx?districtId=" + districtId);
        }
    }
}
