using System;
using System.Data.SqlClient;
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

        protected void Page_Load(object sender, EventArgs e) { }

        protected void SaveStudent_Click(object sender, EventArgs e) { }
    }
}
