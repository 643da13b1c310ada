namespace SchoolApp.system
{
    public partial class add_school
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
