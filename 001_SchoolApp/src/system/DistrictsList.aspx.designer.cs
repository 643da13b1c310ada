namespace SchoolApp.system
{
    public partial class DistrictsList
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.GridView gvDistricts;
        protected global::System.Web.UI.WebControls.Button btnAddDistrict;
    }
}
