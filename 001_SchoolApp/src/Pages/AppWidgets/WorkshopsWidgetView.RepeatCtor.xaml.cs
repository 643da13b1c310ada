/*
 * Declares the parameterless constructor of this ContentView, which implements IWidgetView; its
 * only work is building the view's visual tree from XAML.
 */
using SchoolApp.Pages.AppWidgets.Base;
using SchoolApp.Pages.AppWidgets.Helpers;
using SchoolApp.Pages.Login;
using SchoolApp.Services;
using Microsoft.Maui.Layouts;
using SchoolApp.Pages.DbObjects;
using SchoolApp.Pages.AppWidget;
using SchoolApp.Pages.AppCalendarWidgets;
using SchoolApp.Pages.Attendance;
using SchoolApp.Pages.Authorization;
using SchoolApp.Pages.Minigames;
using Mopups.Services;
using Newtonsoft.Json;
using SchoolApp.Pages.ChecklistManager;
using SchoolApp.Pages.Club;

namespace SchoolApp.Pages.AppWidgets;

public partial class WorkshopsWidgetView : ContentView, IWidgetView
{
	public WorkshopsWidgetView()
	{
        // InitializeComponent loads the XAML and sets fields for named elements, so code that uses
        // those elements must come after this call.
        InitializeComponent();

    }
}
