/*
 * Widget view: set up from a BaseWidget, flag whether loading is needed, report completion.
 */
using SchoolApp.Shared.Models.App.Page;
using System;

namespace SchoolApp.Pages.AppWidget
{
    public interface IWidgetView
    {
        void Initialize(BaseWidget widget);

        bool RequireLoad { get; }
        Action<bool> OnLoadFinished { get; set; }
    }
}
