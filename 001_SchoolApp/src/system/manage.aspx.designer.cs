namespace SchoolApp.system
{
    public partial class manage
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
