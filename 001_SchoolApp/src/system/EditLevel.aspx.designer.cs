namespace SchoolApp.system
{
    public partial class EditLevel
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.TextBox txtLevelName;
        protected global::System.Web.UI.WebControls.TextBox txtShortName;
        protected global::System.Web.UI.WebControls.Button btnSaveLevel;
    }
}
