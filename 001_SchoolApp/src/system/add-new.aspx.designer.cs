namespace SchoolApp.system
{
    public partial class add_new
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
