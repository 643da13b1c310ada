namespace SchoolApp.Base.Controls
{
    /// <summary>
    /// Kind of action a web page asks the app to run on a file (see CookieWebView.InvokeAction).
    /// </summary>
    public enum AppActionEnum
    {
        Download,
        Share,
        ExternalOpen
    }
}
