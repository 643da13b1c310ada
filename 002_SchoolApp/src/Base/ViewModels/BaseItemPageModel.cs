namespace SchoolApp.Base.ViewModels
{
    /// <summary>
    /// Internal class with no members, fields or behaviour of its own.
    /// </summary>
    class BaseItemPageModel
    {
    }
}
