/*
 * Lets a widget view be given its WidgetPlacement.
 */
using SchoolApp.Shared.Models.App.Page;

namespace SchoolApp.Pages.AppWidget
{
    public interface IPlacementWidgetView
    {
        void SetWidgetPlacement(WidgetPlacement placement);
    }
}
