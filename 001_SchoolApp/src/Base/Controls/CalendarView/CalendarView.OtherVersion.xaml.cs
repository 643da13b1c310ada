/*
 * Declares the bindable properties through which a hosting page passes commands, a date range and
 * a busy flag into a calendar view, and builds the view's markup on construction. Each property
 * keeps its value in the BindableProperty system through GetValue and SetValue, so a value set
 * from XAML or code lands in the same storage.
 */
using CommunityToolkit.Maui.Views;
using SchoolApp.Base.AccessControl.Models;
using SchoolApp.Base.Controls.Menu;
using SchoolApp.Base.Enums;
using SchoolApp.Base.ViewModels;
using SchoolApp.Resx;
using SchoolApp.Shared.Enums;
using Syncfusion.Maui.Scheduler;
using SchoolApp.Shared.Models.CalendarTeachingEvent;
using SchoolApp.Shared.Models.Calendar;
using SchoolApp.Shared.Models.FilterModel;
using SchoolApp.Base.Services.Navigation;

namespace SchoolApp.Base.Controls.CalendarView;

public partial class CalendarView : ContentView
{
	#region BINDABLE_PROPERTIES

	/// <summary>
	/// The getter casts the stored value to a command taking a CalendarDateTimeTimetableEvent; with
	/// nothing set it returns the null default.
	/// </summary>
	public static readonly BindableProperty DateTimeTimetableEventSelectedCommandProperty = BindableProperty.Create(nameof(DateTimeTimetableEventSelectedCommand), typeof(AsyncCommand<CalendarDateTimeTimetableEvent>), typeof(CalendarView), null);

	public AsyncCommand<CalendarDateTimeTimetableEvent> DateTimeTimetableEventSelectedCommand
	{
		get => (AsyncCommand<CalendarDateTimeTimetableEvent>)GetValue(DateTimeTimetableEventSelectedCommandProperty);
		set => SetValue(DateTimeTimetableEventSelectedCommandProperty, value);
	}

	public static readonly BindableProperty ForceReloadCommandProperty = BindableProperty.Create(nameof(ForceReloadCommand), typeof(AsyncCommand), typeof(CalendarView), null);

	public AsyncCommand? ForceReloadCommand
	{
		get => (AsyncCommand)GetValue(ForceReloadCommandProperty);
		set => SetValue(ForceReloadCommandProperty, value);
	}

	public static readonly BindableProperty SendFilterCommandProperty = BindableProperty.Create(nameof(SendFilterCommand), typeof(AsyncCommand<FilterModel>), typeof(CalendarView), null);

	public AsyncCommand<FilterModel>? SendFilterCommand
	{
		get => (AsyncCommand<FilterModel>)GetValue(SendFilterCommandProperty);
		set => SetValue(SendFilterCommandProperty, value);
	}

	public static readonly BindableProperty DateRangeProperty = BindableProperty.Create(nameof(DateRange), typeof(DateModel), typeof(CalendarView), null);

	public DateModel? DateRange
	{
		get => (DateModel)GetValue(DateRangeProperty);
		set => SetValue(DateRangeProperty, value);
	}

	public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(CalendarView), null);

	public bool IsBusy
	{
		get => (bool)GetValue(IsBusyProperty);
		set => SetValue(IsBusyProperty, value);
	}

	#endregion

	#region PROPERTIES 

	/// <summary>
	/// A plain public field rather than a bindable property, created once for each view instance,
	/// so assigning it raises no change notification.
	/// </summary>
	public PopupService PopupService = new();

	/// <summary>
	/// Returns the shared LocalizationResourceManager.Instance on every read, so all CalendarView
	/// instances use one localization manager instead of each owning its own.
	/// </summary>
	public LocalizationResourceManager ResourceManager
	{
		get { return LocalizationResourceManager.Instance; }
	}

	#endregion

	public CalendarView()
	{
		// Builds the XAML-defined content; named elements from the markup are only usable after
		// this call.
		InitializeComponent();
	}
}
