namespace SchoolApp
{
    public partial class login
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.TextBox txtLoginCodeOrUsername;
        protected global::System.Web.UI.WebControls.TextBox password_field;
        protected global::System.Web.UI.WebControls.Label lblMessage;
        protected global::System.Web.UI.WebControls.Button btnLogin;
    }
}
