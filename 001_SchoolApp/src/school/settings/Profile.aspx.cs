/*
 * Registers a new school. On first load it fills the district and level drop-downs from the
 * Districts and Levels tables, each with a blank placeholder at index 0. Saving reads the form and
 * quits with no message if either drop-down is still on its placeholder or the logo type is not
 * allowed. It stores an optional logo, takes the next school code, inserts a Schools row and
 * clears the form.
 */
using System;
using MySql.Data.MySqlClient;
using System.Configuration;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace SchoolApp.school.settings
{
    public class Profile : Page
    {
        protected HtmlForm form1;
        protected Panel SchoolForm;
        protected TextBox txtSchoolName;
        protected TextBox txtEmail;
        protected DropDownList ddlDistrict;
        protected TextBox txtAddress;
        protected TextBox txtPhoneNumber;
        protected TextBox txtExamCenterNumber;
        protected DropDownList ddlLevel;
        protected TextBox txtThemeColor;
        protected TextBox txtWebsite;
        protected TextBox txtHeadTeacher;
        protected TextBox txtMotto;
        protected FileUpload fuLogo;
        protected Button btnSaveSchool;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Filling the lists only on first load keeps the user's choice on postback, where the
            // items come back from view state.
            if (!IsPostBack)
            {
                LoadDistricts();
                LoadLevels();
            }
        }

        protected void btnSaveSchool_Click(object sender, EventArgs e)
        {
            string schoolName = txtSchoolName.Text;
            string email = txtEmail.Text;
            int districtId;
            // The placeholder's value is "", which int.TryParse rejects, so an unselected district
            // ends the save without a message.
            if (!int.TryParse(ddlDistrict.SelectedValue, out districtId)) return;
            string address = txtAddress.Text;
            string phoneNumber = txtPhoneNumber.Text;
            string examCenterNumber = txtExamCenterNumber.Text;
            string themeColor = txtThemeColor.Text;
            string website = txtWebsite.Text;
            string headTeacher = txtHeadTeacher.Text;
            string motto = txtMotto.Text;
            string logoPath = "";
            int levelId;
            // The same placeholder rule applies to the level.
            if (!int.TryParse(ddlLevel.SelectedValue, out levelId)) return;

            if (fuLogo.HasFile)
            {
                string extension = System.IO.Path.GetExtension(fuLogo.FileName).ToLowerInvariant();
                // ToLowerInvariant makes the check case-insensitive, so "Crest.PNG" gives ".png"
                // and passes. A name with no extension gives "" and ends the save.
                if (extension != ".png" && extension != ".jpg" && extension != ".jpeg" && extension != ".gif" && extension != ".bmp" && extension != ".webp") return;
                // The "N" format is 32 hex digits without hyphens, so each saved logo gets a new
                // name whatever the uploaded file was called.
                string fileName = Guid.NewGuid().ToString("N") + extension;
                string directory = Server.MapPath("~/img/logos/");
                // The database keeps the app-relative "~" path, while the file itself is written
                // to the physical folder from MapPath.
                logoPath = "~/img/logos/" + fileName;

                if (!System.IO.Directory.Exists(directory))
                {
                    System.IO.Directory.CreateDirectory(directory);
                }

                // The file is written before the insert runs, so it exists on disk even if the
                // insert then throws.
                fuLogo.SaveAs(directory + fileName);
            }

            // The code is computed on its own connection before the insert opens another.
            string schoolCode = GenerateSchoolCode();
            string connString = ConfigurationManager.ConnectionStrings["connString"].ConnectionString;

            using (MySqlConnection conn = new MySqlConnection(connString))
            {
                string query = "INSERT INTO Schools (Name, EmailAddress, District_Id, LocalAddress, PhoneNumber, SchoolCode, ExamCenterNumber, ThemeColor, Website, HeadTeacher, Motto, Logo, Level_Id) " +
                               "VALUES (@Name, @Email, @DistrictId, @Address, @PhoneNumber, @SchoolCode, @ExamCenterNumber, @ThemeColor, @Website, @HeadTeacher, @Motto, @Logo, @LevelId)";

                using (MySqlCommand cmd = new MySqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@Name", schoolName);
                    cmd.Parameters.AddWithValue("@Email", email);
                    cmd.Parameters.AddWithValue("@DistrictId", districtId);
                    cmd.Parameters.AddWithValue("@Address", address);
                    cmd.Parameters.AddWithValue("@PhoneNumber", phoneNumber);
                    cmd.Parameters.AddWithValue("@SchoolCode", schoolCode);
                    cmd.Parameters.AddWithValue("@ExamCenterNumber", examCenterNumber);
                    cmd.Parameters.AddWithValue("@ThemeColor", themeColor);
                    cmd.Parameters.AddWithValue("@Website", website);
                    cmd.Parameters.AddWithValue("@HeadTeacher", headTeacher);
                    cmd.Parameters.AddWithValue("@Motto", motto);
                    cmd.Parameters.AddWithValue("@Logo", logoPath);
                    // This is the same value already checked by TryParse above, so int.Parse here
                    // cannot fail.
                    cmd.Parameters.AddWithValue("@LevelId", int.Parse(ddlLevel.SelectedValue));

                    conn.Open();
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
            }

            // The form is cleared only when the insert returns; an exception skips this, so the
            // entered values stay.
            ClearForm();
        }

        protected void LoadDistricts()
        {
            string connString = ConfigurationManager.ConnectionStrings["connString"].ConnectionString;
            using (MySqlConnection conn = new MySqlConnection(connString))
            {
                string query = "SELECT Id, Name FROM Districts";
                using (MySqlCommand cmd = new MySqlCommand(query, conn))
                {
                    conn.Open();
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        ddlDistrict.DataSource = reader;
                        ddlDistrict.DataTextField = "Name";
                        ddlDistrict.DataValueField = "Id";
                        ddlDistrict.DataBind();
                    }
                }
                // The placeholder is inserted after DataBind, because binding replaces the items;
                // this leaves it at index 0, which ClearForm relies on.
                ddlDistrict.Items.Insert(0, new ListItem("Select District", ""));
            }
        }

        protected void LoadLevels()
        {
            string connString = ConfigurationManager.ConnectionStrings["connString"].ConnectionString;
            using (MySqlConnection conn = new MySqlConnection(connString))
            {
                string query = "SELECT Id, LevelName FROM Levels";
                using (MySqlCommand cmd = new MySqlCommand(query, conn))
                {
                    conn.Open();
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        ddlLevel.DataSource = reader;
                        ddlLevel.DataTextField = "LevelName";
                        ddlLevel.DataValueField = "Id";
                        ddlLevel.DataBind();
                    }
                }
            }

            // The level list gets the same index-0 placeholder with an empty value that the save
            // handler rejects.
            ddlLevel.Items.Insert(0, new ListItem("Select Level", ""));
        }

        private string GenerateSchoolCode()
        {
            string connString = ConfigurationManager.ConnectionStrings["connString"].ConnectionString;
            // 50001 is the code used when the table has no school yet.
            int startingCode = 50001;
            using (MySqlConnection conn = new MySqlConnection(connString))
            {
                string query = "SELECT MAX(SchoolCode) FROM Schools";
                using (MySqlCommand cmd = new MySqlCommand(query, conn))
                {
                    conn.Open();
                    object result = cmd.ExecuteScalar();
                    // MAX over an empty table returns NULL, which arrives as DBNull, so the
                    // starting code stays. Example: a largest code of 50007 gives 50008.
                    if (result != DBNull.Value)
                    {
                        int maxCode = int.Parse(result.ToString());
                        startingCode = maxCode + 1;
                    }
                }
            }
            return startingCode.ToString();
        }

        private void ClearForm()
        {
            txtSchoolName.Text = "";
            txtEmail.Text = "";
            txtAddress.Text = "";
            txtPhoneNumber.Text = "";
            txtExamCenterNumber.Text = "";
            txtThemeColor.Text = "";
            txtWebsite.Text = "";
            txtHeadTeacher.Text = "";
            txtMotto.Text = "";
            fuLogo.Attributes.Clear();
            // Index 0 is the placeholder added by LoadDistricts and LoadLevels, so this resets
            // both drop-downs to "Select …".
            ddlDistrict.SelectedIndex = 0;
            ddlLevel.SelectedIndex = 0;
        }
    }
}
