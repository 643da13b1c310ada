using SchoolApp.models;

namespace SchoolApp
{
    /// <summary>
    /// What the "AS" pages (StartPage, CheckPage, AS0101..AS0605) read and write on App: the page
    /// to show next, CheckPage's retry count, the signed-in AS user and the names of the messages
    /// they send to restart or switch the app. Nothing in this app subscribes to those messages.
    /// </summary>
    public partial class App
    {
        public const string EVENT_AppStar = "EVENT_AppStar";
        public const string EVENT_IndexPage = "EVENT_IndexPage";
        public const string EVENT_PageAS0101 = "EVENT_PageAS0101";
        public const string EVENT_StartPage = "EVENT_StartPage";

        public static Page sPage { get; set; }

        public static int Index { get; set; }

        public static APPUser _APPUser { get; set; } = new APPUser();
    }
}
