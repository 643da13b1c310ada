/*
 * Marks a page that exposes its current SelectedFilter, read-only.
 */
using SchoolApp.Synchronization;

namespace SchoolApp.Base.Page
{
    public interface IHasFilterPage
    {
        SelectedFilter Filter { get; }
    }
}
