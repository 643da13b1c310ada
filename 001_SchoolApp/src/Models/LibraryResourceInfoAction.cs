/*
 * Action on a library resource: none, take, return or confirm.
 */
namespace SchoolApp.Models
{
    public enum LibraryResourceInfoAction
    {
        None,
        LibraryResourceTake,
        LibraryResourceReturn,
        LibraryResourceConfirm
    }
}
