namespace SchoolApp.system
{
    public partial class manage_schools
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
