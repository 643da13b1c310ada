/*
 * Reads one Schools row, picked by schoolId, with its district and level names joined in, and
 * shows each column in a label, the logo as an image and a back link to that district's school
 * list. The query runs on every request, postbacks included.
 */
using System;
using MySql.Data.MySqlClient;
using System.Configuration;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace SchoolApp.system
{
    // Shows the school schoolsList's Details button opens (?schoolId=): the fields school/settings/Profile keeps
    public class SchoolDetails : Page
    {
        /// <summary>
        /// Declared by hand, as the class is not partial; ASP.NET assigns each field the control
        /// whose ID matches its name.
        /// </summary>
        protected HtmlForm form1;
        protected Label lblSchoolName;
        protected Label lblSchoolCode;
        protected Label lblEmail;
        protected Label lblDistrict;
        protected Label lblAddress;
        protected Label lblPhoneNumber;
        protected Label lblExamCenterNumber;
        protected Label lblLevel;
        protected Label lblThemeColor;
        protected Label lblWebsite;
        protected Label lblHeadTeacher;
        protected Label lblMotto;
        protected Label lblStatus;
        protected Image imgLogo;
        protected HyperLink lnkBack;

        protected void Page_Load(object sender, EventArgs e)
        {
            string connString = ConfigurationManager.ConnectionStrings["connString"].ConnectionString;
            using (MySqlConnection conn = new MySqlConnection(connString))
            {
                // LEFT JOINs keep a school whose district or level row is missing; the joined
                // names then come back NULL and show as empty labels.
                string query = "SELECT s.Name, s.SchoolCode, s.EmailAddress, s.District_Id, d.Name AS District, s.LocalAddress, s.PhoneNumber, s.ExamCenterNumber, " +
                               "l.LevelName, s.ThemeColor, s.Website, s.HeadTeacher, s.Motto, s.Logo, s.Status " +
                               "FROM Schools s LEFT JOIN Districts d ON s.District_Id = d.Id LEFT JOIN Levels l ON s.Level_Id = l.Id WHERE s.Id = @SchoolId";
                using (MySqlCommand cmd = new MySqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@SchoolId", Request.QueryString["schoolId"]);
                    conn.Open();
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        // With no matching row nothing is set: the labels keep their markup text
                        // and lnkBack gets no URL.
                        if (reader.Read())
                        {
                            lblSchoolName.Text = Convert.ToString(reader["Name"]);
                            lblSchoolCode.Text = Convert.ToString(reader["SchoolCode"]);
                            lblEmail.Text = Convert.ToString(reader["EmailAddress"]);
                            lblDistrict.Text = Convert.ToString(reader["District"]);
                            lblAddress.Text = Convert.ToString(reader["LocalAddress"]);
                            lblPhoneNumber.Text = Convert.ToString(reader["PhoneNumber"]);
                            lblExamCenterNumber.Text = Convert.ToString(reader["ExamCenterNumber"]);
                            lblLevel.Text = Convert.ToString(reader["LevelName"]);
                            lblThemeColor.Text = Convert.ToString(reader["ThemeColor"]);
                            lblWebsite.Text = Convert.ToString(reader["Website"]);
                            lblHeadTeacher.Text = Convert.ToString(reader["HeadTeacher"]);
                            lblMotto.Text = Convert.ToString(reader["Motto"]);
                            lblStatus.Text = Convert.ToString(reader["Status"]);
                            // A NULL or empty Logo converts to "", and the next line hides the
                            // image in that case; a stored "~/img/logos/….png" leaves it visible.
                            imgLogo.ImageUrl = Convert.ToString(reader["Logo"]);
                            imgLogo.Visible = imgLogo.ImageUrl != "";
                            // Uses the id, not the joined name; with a NULL District_Id the DBNull
                            // adds nothing and the link ends in "districtId=".
                            lnkBack.NavigateUrl = "schoolsList.aspx?districtId=" + reader["District_Id"];
                        }
                    }
                }
            }
        }
    }
}
