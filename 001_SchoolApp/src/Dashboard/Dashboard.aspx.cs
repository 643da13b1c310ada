/*
 * Shows the signed-in user's name, role and school from session values on first load, and enforces
 * a ten-minute idle limit on postbacks. Every request stamps Session["LastActivity"]. On a
 * postback the previous stamp is checked before it is refreshed, so the check has to run first. An
 * expired idle limit, or a missing username on first load, sends the user to the login page.
 */
using System;
using System.Web.UI;
using System.Data.SqlClient;
using System.Web.UI.WebControls;

namespace SchoolApp.Dashboard
{
    public class Dashboard : Page
    {
        private static readonly TimeSpan SessionTimeout = TimeSpan.FromMinutes(10);

        protected Label lblSchoolName;
        protected Label lblUsername;
        protected Label lblRole;
        protected Label lblUsernameSidebar;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                LoadUserInfo();
                ResetSessionTimer();
            }
            else
            {
                CheckSessionTimeout();
                ResetSessionTimer(); // Reset session timer on any post-back
            }
        }

        private void LoadUserInfo()
        {
            if (Session["UserUsername"] != null)
            {
                lblUsername.Text = Session["UserUsername"].ToString();
                // A missing role or school name shows "N/A", but a missing username sends the user
                // to the login page instead.
                lblRole.Text = Session["UserRole"]?.ToString() ?? "N/A";
                lblSchoolName.Text = Session["UserSchoolName"]?.ToString() ?? "N/A";
                lblUsernameSidebar.Text = Session["UserUsername"].ToString();
            }
            else
            {
                Response.Redirect("../login.aspx");
            }
        }

        protected void btnLogout_Click(object sender, EventArgs e)
        {
            Session.Clear();
            Session.Abandon();
            Response.Redirect("../login.aspx");
        }

        private void ResetSessionTimer()
        {
            Session["LastActivity"] = DateTime.Now;
        }

        private void CheckSessionTimeout()
        {
            if (Session["LastActivity"] != null)
            {
                DateTime lastActivity = (DateTime)Session["LastActivity"];
                // Example: last activity 10:00, now 10:11 gives 11 minutes, which is more than 10,
                // so the user is logged out; exactly 10 minutes is still allowed.
                if (DateTime.Now - lastActivity > SessionTimeout)
                {
                    // The handler ignores its arguments, so nulls are passed; its redirect ends
                    // the response, so the timer reset after this never runs.
                    btnLogout_Click(null, null);
                }
            }
        }
    }
}
