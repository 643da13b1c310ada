/*
 * Page whose Page_Load does nothing, so it runs no server-side logic.
 */
using System;
using System.Web.UI;

namespace SchoolApp.Sytem
{
    public class Dashboard : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
