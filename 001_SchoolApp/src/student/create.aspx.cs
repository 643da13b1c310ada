/*
 * Student registration form. On first load it fills the class drop-down with the classes of the
 * session's school. Saving can store a picture under ~/img/students with the uploaded file's own
 * name. It then inserts a Students row that uses the session's school id and every form value, and
 * reports the result in lblMessage. An empty birth date or enrolment date is sent as NULL; other
 * empty text fields go in as empty strings.
 */
using System;
using System.Data.SqlClient;
using System.Configuration;
using MySql.Data.MySqlClient;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace SchoolApp.student
{
    public class create : Page
    {
        protected HtmlForm form;
        protected Panel studentFormPanel;
        protected Label lblSurname;
        protected TextBox txtSurname;
        protected Label lblFirstName;
        protected TextBox txtFirstName;
        protected Label lblGender;
        protected DropDownList ddlGender;
        protected Label lblDOB;
        protected TextBox txtDOB;
        protected Label lblEnrollDate;
        protected TextBox txtEnrollDate;
        protected Label lblSection;
        protected DropDownList ddlSection;
        protected Label lblAddress;
        protected TextBox txtAddress;
        protected Label lblFormerSchool;
        protected TextBox txtFormerSchool;
        protected Label lblGradeJoining;
        protected TextBox txtGradeJoining;
        protected Label lblClass;
        protected DropDownList ddlClass;
        protected Label lblStream;
        protected DropDownList ddlStream;
        protected Label lblPicture;
        protected FileUpload fuPicture;
        protected Label lblParentName;
        protected TextBox txtParentName;
        protected Label lblParentPhone;
        protected TextBox txtParentPhone;
        protected Label lblNIN;
        protected TextBox txtNIN;
        protected Button btnSave;
        protected Label lblMessage;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Classes are bound only on first load; on postback ddlClass keeps its items and
                // selection through view state.
                LoadClasses();
            }
        }

        protected void SaveStudent_Click(object sender, EventArgs e)
        {
            string picturePath = "";

            if (fuPicture.HasFile)
            {
                string extension = System.IO.Path.GetExtension(fuPicture.FileName).ToLowerInvariant();
                // An unsupported picture type ends the save with no message and no row. The check
                // is case-insensitive, so ".JPG" passes.
                if (extension != ".png" && extension != ".jpg" && extension != ".jpeg" && extension != ".gif" && extension != ".bmp" && extension != ".webp") return;
                // GetFileName keeps only the name part of the uploaded path, so
                // "C:\photos\ann.jpg" becomes "ann.jpg". The saved file keeps that name, without
                // renaming.
                string fileName = System.IO.Path.GetFileName(fuPicture.FileName);
                string directory = Server.MapPath("~/img/students/");
                // The app-relative "~" path is what the Picture column stores; it stays "" when no
                // file is uploaded.
                picturePath = "~/img/students/" + fileName;

                if (!System.IO.Directory.Exists(directory))
                {
                    System.IO.Directory.CreateDirectory(directory);
                }

                fuPicture.SaveAs(directory + fileName);
            }

            using (MySqlConnection conn = new MySqlConnection(connString))
            {
                string query = "INSERT INTO Students (SchoolId, Surname, FirstName, Gender, DOB, EnrollDate, Section, Address, FormerSchool, GradeJoining, ClassId, Stream, Picture, ParentName, ParentPhone, NIN) " +
                               "VALUES (@SchoolId, @Surname, @FirstName, @Gender, @DOB, @EnrollDate, @Section, @Address, @FormerSchool, @GradeJoining, @ClassId, @Stream, @Picture, @ParentName, @ParentPhone, @NIN)";

                using (MySqlCommand cmd = new MySqlCommand(query, conn))
                {
                    // Convert.ToInt32 turns a missing session school id into 0.
                    cmd.Parameters.AddWithValue("@SchoolId", Convert.ToInt32(Session["UserSchoolId"]));
                    cmd.Parameters.AddWithValue("@Surname", txtSurname.Text);
                    cmd.Parameters.AddWithValue("@FirstName", txtFirstName.Text);
                    cmd.Parameters.AddWithValue("@Gender", ddlGender.SelectedValue);
                    // An empty date box becomes DBNull so the column gets NULL. Typed text such as
                    // "2010-05-14" is passed as a string for the database to convert.
                    cmd.Parameters.AddWithValue("@DOB", txtDOB.Text == "" ? (object)DBNull.Value : txtDOB.Text);
                    cmd.Parameters.AddWithValue("@EnrollDate", txtEnrollDate.Text == "" ? (object)DBNull.Value : txtEnrollDate.Text);
                    cmd.Parameters.AddWithValue("@Section", ddlSection.SelectedValue);
                    cmd.Parameters.AddWithValue("@Address", txtAddress.Text);
                    cmd.Parameters.AddWithValue("@FormerSchool", txtFormerSchool.Text);
                    cmd.Parameters.AddWithValue("@GradeJoining", txtGradeJoining.Text);
                    // The selected value is the class Id bound by LoadClasses, passed as a string.
                    cmd.Parameters.AddWithValue("@ClassId", ddlClass.SelectedValue);
                    cmd.Parameters.AddWithValue("@Stream", ddlStream.SelectedValue);
                    cmd.Parameters.AddWithValue("@Picture", picturePath);
                    cmd.Parameters.AddWithValue("@ParentName", txtParentName.Text);
                    cmd.Parameters.AddWithValue("@ParentPhone", txtParentPhone.Text);
                    cmd.Parameters.AddWithValue("@NIN", txtNIN.Text);

                    conn.Open();
                    int result = cmd.ExecuteNonQuery();
                    // One inserted row makes ExecuteNonQuery return 1, which shows the success
                    // message.
                    lblMessage.Text = result > 0 ? "Student saved successfully!" : "Error saving student.";
                }
            }
        }

        // The classes of the signed-in user's school
        private void LoadClasses()
        {
            using (MySqlConnection conn = new MySqlConnection(connString))
            {
                // Filtering on SchoolId lists only the session school's classes. There is no
                // placeholder item, so the first class is selected by default.
                string query = "SELECT Id, ClassName FROM Classes WHERE SchoolId = @schoolId";
                using (MySqlCommand cmd = new MySqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@schoolId", Convert.ToInt32(Session["UserSchoolId"]));
                    conn.Open();
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        ddlClass.DataSource = reader;
                        ddlClass.DataTextField = "ClassName";
                        ddlClass.DataValueField = "Id";
                        ddlClass.DataBind();
                    }
                }
            }
        }

        // Connection string from Web.config
        string connString = ConfigurationManager.ConnectionStrings["connString"].ConnectionString;
    }
}
