/*
 * Carries the server and network state handed to the connection page.
 */
using SchoolApp.Base.RestService;

namespace SchoolApp.ViewModels.Connection
{
    public class InternetConnectionModel
    {
        public ServerState ServerState { get; set; }
    }
}
