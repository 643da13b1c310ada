/*
 * Which library list a page shows: all, mine, or borrowed.
 */
namespace SchoolApp.Pages.Library.Views
{
    public enum LibraryPageType
    {
        Library,
        MyLibrary,
        BorrowLibrary
    }
}
