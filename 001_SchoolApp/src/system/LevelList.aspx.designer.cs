namespace SchoolApp.system
{
    public partial class LevelList
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.GridView gvLevels;
        protected global::System.Web.UI.WebControls.Button btnAddLevel;
    }
}
