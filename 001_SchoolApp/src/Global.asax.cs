using System;
using System.Web;
using System.Web.SessionState;

namespace SchoolApp
{
    /// <summary>
    /// Application-wide event handlers for the site.
    /// </summary>
    public class Global : System.Web.HttpApplication
    {
        /// <summary>
        /// Runs once when the application starts, before the first request is handled.
        /// </summary>
        protected void Application_Start(object sender, EventArgs e)
        {
            // Code that runs on application startup
        }
    }
}
