namespace SchoolApp.system
{
    public partial class add_district
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.TextBox txtDistrictName;
        protected global::System.Web.UI.WebControls.Button btnAddDistrict;
    }
}
