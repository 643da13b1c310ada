/*
 * Lets a user view and edit a pupil's meal orders one day at a time, while the meal service
 * supplies a whole Monday-to-Sunday week. Init sets the session-based period and timetable, and
 * onPupilChanged loads meal groups and types before filterList fetches the week into
 * NotFilteredItems with per-item edit rights. changeSelectedDayList then turns the chosen day into
 * DayItems rows grouped by meal group and type. The SelectedDate setter ties these together: it
 * clamps the date, reloads when the date leaves the loaded week, and rebuilds the rows. Row taps
 * go through OnItemSelected, and Save posts every selected item of the loaded week.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SchoolApp.Base;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Localization;
using SchoolApp.Base.Page;
using SchoolApp.Base.RestService;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Pages.Meals;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using SchoolApp.ViewModels.Library;

namespace SchoolApp.ViewModels.Meals;

public class MenuPupilEditViewModel : BasePupilPageModel
{
	/// <summary>
	/// All menu entries of the loaded week; FilteredItems holds the subset whose calendar day
	/// matches SelectedDate.
	/// </summary>
	private List<MenuPupilEdit> _NotFilteredItems;
	private DateTime _SelectedDate;
	private ObservableCollection<PupilMenuEditItem> _DayItems;
	private bool _MinLimit;
	private bool _MaxLimit;
	private bool _ShowBlockMessage;
	private string _BlockMessage;
	private List<MenuPupilEdit> _FilteredItems;
	private List<MealGroup> _MealGroups;
	private List<MealGroupType> _MealGroupTypes;
	private bool _CopyOrdersToEndMonth;
	private bool _AllowCopyOrdersToEndMonth;
	/// <summary>
	/// Day taken from init data, used at most once: it is applied when a load moves the selection
	/// up to the first editable day and this date lies in the loaded week, then cleared.
	/// </summary>
	private DateTime? _DateToSelect;
	/// <summary>
	/// When true, the quantity picker offers 1 to MaxNumberOfOrdersForOneMeal; otherwise it offers
	/// 1 to 10.
	/// </summary>
	public bool AllowToLimitTheNumberOfOrdersPerMeal;
	public int MaxNumberOfOrdersForOneMeal;
	/// <summary>
	/// Copied from the last menu response; filterList moves the selection forward to this day when
	/// the selected date falls before it in the same week.
	/// </summary>
	private DateTime MenuFirstEditableDay;
	/// <summary>
	/// Set while a save request runs, so a second Save call returns at once instead of posting
	/// twice.
	/// </summary>
	private bool _IsSending;

	public MenuPupilSelectedModel Model { get; set; }

	public List<MenuPupilEdit> NotFilteredItems
	{
		get
		{
			return _NotFilteredItems;
		}
		set
		{
			_NotFilteredItems = value;
			RaisePropertyChanged("NotFilteredItems");
		}
	}

	public DateTime SelectedDate
	{
		get
		{
			return _SelectedDate;
		}
		set
		{
			// Clamping happens before storing, so the stored date never leaves MenuPeriod and
			// MinLimit/MaxLimit match it.
			value = limitDate(value);
			_SelectedDate = value;
			RaisePropertyChanged("SelectedDate");
			// A week reload, when needed, runs afterwards on the main thread and rebuilds the day
			// list again once the new week's items arrive.
			selectedDateChanged();
			changeSelectedDayList();
		}
	}

	public ObservableCollection<PupilMenuEditItem> DayItems
	{
		get
		{
			return _DayItems;
		}
		set
		{
			_DayItems = value;
			RaisePropertyChanged("DayItems");
		}
	}

	public bool MinLimit
	{
		get
		{
			return _MinLimit;
		}
		set
		{
			_MinLimit = value;
			RaisePropertyChanged("MinLimit");
		}
	}

	public bool MaxLimit
	{
		get
		{
			return _MaxLimit;
		}
		set
		{
			_MaxLimit = value;
			RaisePropertyChanged("MaxLimit");
		}
	}

	public bool ShowBlockMessage
	{
		get
		{
			return _ShowBlockMessage;
		}
		set
		{
			_ShowBlockMessage = value;
			RaisePropertyChanged("ShowBlockMessage");
		}
	}

	public string BlockMessage
	{
		get
		{
			return _BlockMessage;
		}
		set
		{
			_BlockMessage = value;
			RaisePropertyChanged("BlockMessage");
		}
	}

	public List<MenuPupilEdit> FilteredItems
	{
		get
		{
			return _FilteredItems;
		}
		set
		{
			_FilteredItems = value;
			RaisePropertyChanged("FilteredItems");
		}
	}

	public List<MealGroup> MealGroups
	{
		get
		{
			return _MealGroups;
		}
		set
		{
			_MealGroups = value;
			RaisePropertyChanged("MealGroups");
		}
	}

	public List<MealGroupType> MealGroupTypes
	{
		get
		{
			return _MealGroupTypes;
		}
		set
		{
			_MealGroupTypes = value;
			RaisePropertyChanged("MealGroupTypes");
		}
	}

	public bool CopyOrdersToEndMonth
	{
		get
		{
			return _CopyOrdersToEndMonth;
		}
		set
		{
			_CopyOrdersToEndMonth = value;
			RaisePropertyChanged("CopyOrdersToEndMonth");
		}
	}

	public bool AllowCopyOrdersToEndMonth
	{
		get
		{
			return _AllowCopyOrdersToEndMonth;
		}
		set
		{
			_AllowCopyOrdersToEndMonth = value;
			RaisePropertyChanged("AllowCopyOrdersToEndMonth");
		}
	}

	private CultureInfo CurrentCultureInfo { get; set; }

	/// <summary>
	/// Monday-based bounds of the week last fetched; stays null until the first fetch, so
	/// selectedDateChanged triggers no reload before then.
	/// </summary>
	private Tuple<DateTime, DateTime> LastFilteredWeek { get; set; }

	private SchoolTimetableSettings TimetableSettings { get; set; }

	private Tuple<DateTime, DateTime> MenuPeriod { get; set; }

	private MenuPupilEditInitData InitData { get; set; }

	/// <summary>
	/// Parents and carers act on their own account; every other user group chooses a pupil.
	/// </summary>
	protected override List<FilterType> FetchTypes
	{
		get
		{
			if (UserGroup == UserGroupType.Parent || UserGroup == UserGroupType.Carer)
			{
				return new List<FilterType>
				{
					FilterType.CurrentUser
				};
			}
			return new List<FilterType>
			{
				FilterType.Pupil
			};
		}
	}

	/// <summary>
	/// A new Command is built on every read of the property.
	/// </summary>
	public ICommand PreviousDayCommand => new Command(OnPreviousDay);

	public ICommand NextDayCommand => new Command(OnNextDay);

	public override void Init(object initData)
	{
		base.Init(initData);
		InitData = initData as MenuPupilEditInitData;
		// TimetableSettings and MenuPeriod must be set before SelectedDate below, because the
		// setter calls limitDate and GetFirstDate reads the timetable.
		CurrentCultureInfo = ServiceHelper.GetService<ILocalizationService>().GetCurrentCultureInfo();
		ISession service = ServiceHelper.GetService<ISession>();
		TimetableSettings = service.School.SchoolSettings.TimetableSettings;
		MenuPeriod = ServiceHelper.GetService<ISession>().School.MenuPeriod;
		// This assignment rebuilds an empty day list, since nothing is loaded yet and
		// LastFilteredWeek is still null.
		SelectedDate = InitData?.SelectedWeekDate ?? GetFirstDate();
		_DateToSelect = InitData?.DateToSelect;
		SchoolSettings personSettings = ServiceHelper.GetService<ISession>().School.SchoolSettings;
		AllowToLimitTheNumberOfOrdersPerMeal = personSettings?.PersonSettings?.AllowToLimitTheNumberOfOrdersPerMeal == true;
		// Falls back to 1 when the school has no person settings.
		MaxNumberOfOrdersForOneMeal = personSettings?.PersonSettings?.MaxNumberOfOrdersForOneMeal ?? 1;
		// The catalog toolbar command exists only when the init data asks for it.
		if (InitData?.ShowCatalog == true)
		{
			TopMenuCommands = new List<TopMenuCommand>
			{
				new TopMenuCommand("\uf02d", new Command(OnShowCatalog))
			};
		}
	}

	/// <summary>
	/// When payment is required, no menu is loaded; a later pupil change only clears the previous
	/// pupil's items.
	/// </summary>
	protected override async Task onPupilChanged(bool initial)
	{
		if (RequirePayment)
		{
			if (!initial)
			{
				NotFilteredItems?.Clear();
			}
		}
		else
		{
			// A SelectedID of 0 stands for the signed-in user when the filter is CurrentUser.
			int pupilId = SelectedFilter.SelectedType == FilterType.Pupil ? SelectedFilter.SelectedID : 0;
			List<MealGroupTypeSimpleModel> list = await ServiceHelper.GetService<IMealService>().GetPupilMealGroupWithTypes(pupilId);
			if (list != null)
			{
				// One MealGroup per distinct MealGroupID, named from its first row, and one
				// MealGroupType per row. Example: rows (group 1, type 10), (1, 11), (2, 20) give
				// groups 1 and 2 and types 10, 11 and 20.
				MealGroups = (from x in list
					group x by x.MealGroupID into x
					select new MealGroup
					{
						Id = x.Key,
						Name = x.First().MealGroupName
					}).ToList();
				MealGroupTypes = list.Select((MealGroupTypeSimpleModel x) => new MealGroupType
				{
					Id = x.MealGroupTypeID,
					Name = x.MealGroupTypeName,
					MealGroupId = x.MealGroupID
				}).ToList();
				// If the service returns null, no menu fetch happens and the previous items stay.
				await filterList(initial);
			}
		}
	}

	/// <summary>
	/// Sets the boundary flags and clamps. A value equal to a bound also sets its flag. Example:
	/// with a period of Sep 1 to Jun 30, Aug 20 sets MinLimit and returns Sep 1.
	/// </summary>
	private DateTime limitDate(DateTime value)
	{
		MinLimit = value <= MenuPeriod.Item1;
		MaxLimit = value >= MenuPeriod.Item2;
		if (value <= MenuPeriod.Item1)
		{
			return MenuPeriod.Item1;
		}
		if (value >= MenuPeriod.Item2)
		{
			return MenuPeriod.Item2;
		}
		return value;
	}

	private void selectedDateChanged()
	{
		// Reloads only after a first load, and only when the new date lies outside the fetched
		// week.
		if (LastFilteredWeek != null && (SelectedDate < LastFilteredWeek.Item1 || SelectedDate > LastFilteredWeek.Item2))
		{
			// The load runs on the main thread without blocking this setter, and the busy
			// indicator covers the whole download.
			MainThread.BeginInvokeOnMainThread(async delegate
			{
				using (new BusyHelper(this, ResourceStrings.Downloading))
				{
					await filterList(initial: false);
				}
			});
		}
	}

	private async Task filterList(bool initial)
	{
		// Other filter types leave the lists untouched.
		if (SelectedFilter.SelectedType == FilterType.Pupil || SelectedFilter.SelectedType == FilterType.CurrentUser)
		{
			int pupilId2 = SelectedFilter.SelectedType == FilterType.Pupil ? SelectedFilter.SelectedID : 0;
			// All state updates happen in this callback, which receives the fetched week.
			await ServiceHelper.GetService<IMealService>().GetMenuPupilForEdit(pupilId2, SelectedDate, getLimit: false, delegate(MenuPupilSelectedModel menuList)
			{
				if (menuList != null)
				{
					ShowBlockMessage = menuList.ShowBlockMessage;
					if (menuList.ShowBlockMessage)
					{
						// A negative balance shows the debt. Otherwise the message shows the
						// balance and the amount required for orders. Amounts have up to two
						// decimals with the comma replaced by a dot, e.g. -12.5 shows as 12.5 plus
						// the currency.
						if (menuList.Balance < 0m)
						{
							BlockMessage = ResourceStrings.BlockMealBalanceDebitMessage + ": " + Math.Abs(menuList.Balance).ToString("0.##").Replace(',', '.') + menuList.Currency;
						}
						else
						{
							BlockMessage = $"{ResourceStrings.YourBalance}: {Math.Abs(menuList.Balance).ToString("0.##").Replace(',', '.')}{menuList.Currency}. {ResourceStrings.RequireBalanceMessage}: {menuList.BalanceAmountForOrders}{menuList.Currency}.";
						}
					}
					if (menuList.MenuPupilModels != null)
					{
						Model = menuList;
						// Without a list, no group qualifies through the cancellable-group rule.
						List<int> allowedGroups = menuList.MenuCancellableMealGroupIDs ?? new List<int>();
						// An item is editable when it is not read-only and either falls on or
						// after the first editable day (under a block, only if already selected),
						// or is selected, on or after the first cancellable day and in a
						// cancellable group. IsCancellableNotEditable flags selected,
						// non-read-only items on or after the first cancellable day that lie
						// before the first editable day or sit under a block, and whose group is
						// cancellable or, under a block, on or after the first editable day.
						NotFilteredItems = (from x in menuList.MenuPupilModels
							select new MenuPupilEdit
							{
								// Example: first editable day Wednesday, first cancellable day
								// Monday, group 5 cancellable. A selected Tuesday item in group 5
								// gets both flags true; an unselected Tuesday item gets both
								// false.
								MealGroupId = x.MenuGroupID,
								Name = x.Name,
								Price = (x.Price ?? 0m),
								Amount = x.Amount,
								Date = x.Date,
								MealGroupTimeId = x.MenuGroupTimeID,
								MealGroupTypeId = x.MenuGroupTypeID,
								MealDictionary = x.MealDictionary,
								IsSelected = x.IsSelected,
								IsEditable = !x.IsReadonly && ((x.Date >= menuList.MenuFirstEditableDay && (!menuList.ShowBlockMessage || x.IsSelected)) || (menuList.MenuFirstCancellableDay.HasValue && x.IsSelected && x.Date >= menuList.MenuFirstCancellableDay.GetValueOrDefault() && allowedGroups.Contains(x.MenuGroupID))),
								IsCancellableNotEditable = (!x.IsReadonly && (x.Date < menuList.MenuFirstEditableDay || menuList.ShowBlockMessage) && (menuList.MenuFirstCancellableDay.HasValue && x.IsSelected && x.Date >= menuList.MenuFirstCancellableDay.GetValueOrDefault() && (allowedGroups.Contains(x.MenuGroupID) || (x.Date >= menuList.MenuFirstEditableDay && menuList.ShowBlockMessage))))
							}).ToList();
						AllowCopyOrdersToEndMonth = Model.AllowCopyOrdersToEndMonth;
						MenuFirstEditableDay = menuList.MenuFirstEditableDay;
						// Tracking is hooked only after the list is built, so only later edits
						// switch the save button on.
						NotFilteredItems.ForEach(delegate(MenuPupilEdit x)
						{
							x.TrackChanges = true;
							x.OnChanged = delegate
							{
								IsSaveButtonEnabled = true;
							};
						});
					}
					else if (!initial)
					{
						NotFilteredItems?.Clear();
					}
				}
				else if (!initial)
				{
					NotFilteredItems?.Clear();
				}
				LastFilteredWeek = new Tuple<DateTime, DateTime>(SelectedDate.StartOfWeek(DayOfWeek.Monday), SelectedDate.EndOfWeek(DayOfWeek.Monday));
				// Example: loaded week Mon 2 to Sun 8, first editable day Wed 4, selected Mon 2;
				// the selection jumps to Wed 4, or to _DateToSelect if that lies in the week. The
				// setter then rebuilds the day list, which the else branch does directly.
				if (LastFilteredWeek.Item1 <= MenuFirstEditableDay && MenuFirstEditableDay <= LastFilteredWeek.Item2 && SelectedDate < MenuFirstEditableDay)
				{
					if (_DateToSelect.HasValue && LastFilteredWeek.Item1 <= _DateToSelect.Value && _DateToSelect.Value <= LastFilteredWeek.Item2)
					{
						SelectedDate = _DateToSelect.Value;
						_DateToSelect = null;
					}
					else
					{
						SelectedDate = MenuFirstEditableDay;
					}
				}
				else
				{
					changeSelectedDayList();
				}
			});
		}
	}

	private void changeSelectedDayList()
	{
		// Only the calendar day is compared, so time parts on either side are ignored.
		FilteredItems = NotFilteredItems?.Where((MenuPupilEdit x) => x.Date.Date == SelectedDate.Date).ToList();
		// IsEmpty is set only when the day has no items and no meal groups are known.
		IsEmpty = !(FilteredItems?.Any() ?? false) && !(MealGroups?.Any() ?? false);
		List<PupilMenuEditItem> source = new List<PupilMenuEditItem>();
		foreach (MealGroup group in MealGroups ?? new List<MealGroup>())
		{
			IEnumerable<MealGroupType> types = MealGroupTypes.Where((MealGroupType x) => x.MealGroupId == group.Id);
			// Groups with no types, or with no items of their types on this day, produce no rows.
			if (types == null || !types.Any() || FilteredItems == null || !FilteredItems.Any((MenuPupilEdit x) => types.Any((MealGroupType t) => x.MealGroupTypeId == t.Id)))
			{
				continue;
			}
			foreach (MealGroupType type in types)
			{
				bool isSelected = false;
				IEnumerable<MenuPupilEdit> enumerable = FilteredItems.Where((MenuPupilEdit x) => x.MealGroupTypeId == type.Id);
				if (!enumerable.Any())
				{
					continue;
				}
				foreach (MenuPupilEdit mk in enumerable)
				{
					// Each item of the day becomes one row headed "group / type"; the quantity
					// picker is shown only for selected items when duplicates are allowed.
					PupilMenuEditItem pupilMenuEditItem = new PupilMenuEditItem
					{
						MenuItem = mk,
						Header = group.Name + " / " + type.Name,
						IsSelected = mk.IsSelected,
						IsEditable = mk.IsEditable,
						Name = mk.Name,
						Amount = mk.Amount,
						IsCancellableNotEditable = mk.IsCancellableNotEditable,
						AllowDuplicate = Model.AllowDuplicate,
						ShowDuplicate = (Model.AllowDuplicate && mk.IsSelected),
						DuplicateList = Enumerable.Range(1, AllowToLimitTheNumberOfOrdersPerMeal ? MaxNumberOfOrdersForOneMeal : 10).ToList()
					};
					source.Add(pupilMenuEditItem);
					// The display text adds the weight in grams. The info text holds calories and
					// nutrients.
					string menuTextString = mk.Name;
					if (mk.MealDictionary != null)
					{
						menuTextString += ((!string.IsNullOrEmpty(mk.MealDictionary.WeightValue)) ? (", " + mk.MealDictionary.WeightValue + ResourceStrings.GramAbbreviation) : string.Empty);
						string text = string.Empty;
						if (!string.IsNullOrEmpty(mk.MealDictionary.CaloricValue))
						{
							text = mk.MealDictionary.CaloricValue + ResourceStrings.CaloricAbbreviation;
						}
						if (!string.IsNullOrEmpty(mk.MealDictionary.Nutrients))
						{
							text = text + ", " + mk.MealDictionary.Nutrients;
						}
						pupilMenuEditItem.InfoTextString = text;
						if (mk.MealDictionary.Ingredients != null && mk.MealDictionary.Ingredients.Any())
						{
							// Ingredients become comma-joined spans by appending ", " to the
							// previous span. Allergens are bold, and the colour shows whether the
							// item is selected.
							FormattedString formattedString = new FormattedString();
							foreach (IngredientModel ingredient in mk.MealDictionary.Ingredients)
							{
								if (formattedString.Spans.Any())
								{
									formattedString.Spans.Last().Text += ", ";
								}
								formattedString.Spans.Add(new Span
								{
									Text = ingredient.Name,
									TextColor = (mk.IsSelected ? ((Color)Application.Current.Resources["Neutral700Color"]) : ((Color)Application.Current.Resources["Neutral400Color"])),
									FontSize = 12.0,
									FontFamily = "RegularFontFamily",
									FontAttributes = (ingredient.IsAllergen ? FontAttributes.Bold : FontAttributes.None)
								});
							}
							pupilMenuEditItem.Ingredients = formattedString;
						}
					}
					pupilMenuEditItem.MenuTextString = menuTextString;
					// Prices appear only when the model enables them and the price is above zero.
					if (Model.ShowPrice && mk.Price > 0m)
					{
						pupilMenuEditItem.Price = mk.Price.ToString("0.##") + Model.Currency;
					}
					if (mk.MealDictionary?.Photo != null)
					{
						pupilMenuEditItem.PhotoUrl = mk.MealDictionary.Photo.PreviewStorageURL;
					}
					// Sizes follow screen width in integer steps. Example: width 400 gives a
					// 60-wide picker and a 100 by 75 photo.
					pupilMenuEditItem.DuplicateListWidthRequest = App.ScreenWidth * 3 / 20;
					int num = App.ScreenWidth / 4;
					pupilMenuEditItem.PhotoHeightRequest = num * 3 / 4;
					pupilMenuEditItem.PhotoWidthRequest = num;
					pupilMenuEditItem.OnItemSelected = OnItemSelected;
				}
			}
		}
		// The first build creates the collection; later builds refill the same instance, so bound
		// views keep their collection.
		if (DayItems == null)
		{
			DayItems = new ObservableCollection<PupilMenuEditItem>(source);
			return;
		}
		DayItems.Clear();
		foreach (PupilMenuEditItem dayItem in source)
		{
			DayItems.Add(dayItem);
		}
	}

	/// <summary>
	/// Called after a row's IsSelected changed. With AllowMultiple, selecting only marks matching
	/// items. Otherwise exactly one item per meal type stays selected, other rows of that type are
	/// cleared, and only the chosen row shows the quantity picker, reset to 1.
	/// </summary>
	private void OnItemSelected(PupilMenuEditItem menuEdit)
	{
		if (menuEdit?.MenuItem != null && FilteredItems != null)
		{
			if (menuEdit.IsSelected)
			{
				foreach (MenuPupilEdit item in FilteredItems.Where((MenuPupilEdit x) => x.MealGroupTypeId == menuEdit.MenuItem.MealGroupTypeId))
				{
					if (Model.AllowMultiple)
					{
						if (item.MealGroupTimeId == menuEdit.MenuItem.MealGroupTimeId)
						{
							item.IsSelected = true;
							if (Model.AllowDuplicate && !menuEdit.ShowDuplicate)
							{
								menuEdit.Amount = 1;
								menuEdit.ShowDuplicate = true;
							}
						}
						continue;
					}
					item.IsSelected = (item.MealGroupTimeId == menuEdit.MenuItem.MealGroupTimeId);
					// Rows are matched to items by MealGroupTimeId.
					PupilMenuEditItem pupilMenuEditItem = DayItems.FirstOrDefault((PupilMenuEditItem x) => x.MenuItem.MealGroupTimeId == item.MealGroupTimeId);
					if (pupilMenuEditItem != null)
					{
						if (pupilMenuEditItem != menuEdit)
						{
							pupilMenuEditItem.IsSelected = false;
						}
						if (Model.AllowDuplicate && pupilMenuEditItem.ShowDuplicate != (pupilMenuEditItem == menuEdit))
						{
							pupilMenuEditItem.Amount = 1;
							pupilMenuEditItem.ShowDuplicate = (pupilMenuEditItem == menuEdit);
						}
					}
				}
				return;
			}
			// Deselecting clears the first day item with the same MealGroupTimeId and hides the
			// quantity picker.
			FilteredItems.FirstOrDefault((MenuPupilEdit x) => x.MealGroupTimeId == menuEdit.MenuItem.MealGroupTimeId).IsSelected = false;
			if (Model.AllowDuplicate)
			{
				menuEdit.ShowDuplicate = false;
			}
		}
	}

	/// <summary>
	/// Steps back up to seven days, skipping days whose weekday number is past the timetable's last
	/// day, and stops at the first valid one.
	/// </summary>
	private void OnPreviousDay()
	{
		if (!(SelectedDate == DateTime.MinValue))
		{
			DateTime value = SelectedDate;
			for (int i = 0; i < 7; i++)
			{
				value = value.Date.AddDays(-1.0);
				if (DatetimeHelper.ToInt(value.DayOfWeek) > TimetableSettings.GetTimetableLastDay(value))
				{
					continue;
				}
				// Leaving the loaded week with unsaved changes asks first; the date changes after
				// the answer, unless saving fails.
				if ((IsSaveEnabled || IsSaveButtonEnabled) && LastFilteredWeek != null && (value < LastFilteredWeek.Item1 || value > LastFilteredWeek.Item2))
				{
					MainThread.BeginInvokeOnMainThread(async delegate
					{
						if (await DisplayAlert(ResourceStrings.UnsavedData, ResourceStrings.YouHaveUnsavedDataAndMoveOnToAnotherWeekWhatToDoWithTheData, ResourceStrings.Save, ResourceStrings.DoNotSave))
						{
							await Save();
							if (IsSaveButtonEnabled)
							{
								// Save re-enables the save button only on failure, so the date
								// stays unchanged when saving failed.
								return;
							}
						}
						else
						{
							IsSaveEnabled = false;
							IsSaveButtonEnabled = false;
						}
						SelectedDate = value;
					});
				}
				else
				{
					SelectedDate = value;
				}
				break;
			}
		}
	}

	/// <summary>
	/// Mirrors OnPreviousDay going forward: it asks about unsaved changes when leaving the loaded
	/// week and stays put if saving fails.
	/// </summary>
	private void OnNextDay()
	{
		if (!(SelectedDate == DateTime.MaxValue))
		{
			DateTime value = SelectedDate;
			for (int i = 0; i < 7; i++)
			{
				value = value.Date.AddDays(1.0);
				if (DatetimeHelper.ToInt(value.DayOfWeek) > TimetableSettings.GetTimetableLastDay(value))
				{
					continue;
				}
				if ((IsSaveEnabled || IsSaveButtonEnabled) && LastFilteredWeek != null && (value < LastFilteredWeek.Item1 || value > LastFilteredWeek.Item2))
				{
					MainThread.BeginInvokeOnMainThread(async delegate
					{
						if (await DisplayAlert(ResourceStrings.UnsavedData, ResourceStrings.YouHaveUnsavedDataAndMoveOnToAnotherWeekWhatToDoWithTheData, ResourceStrings.Save, ResourceStrings.DoNotSave))
						{
							await Save();
							if (IsSaveButtonEnabled)
							{
								return;
							}
						}
						else
						{
							IsSaveEnabled = false;
							IsSaveButtonEnabled = false;
						}
						SelectedDate = value;
					});
				}
				else
				{
					SelectedDate = value;
				}
				break;
			}
		}
	}

	/// <summary>
	/// Today, or the Monday after this week when today is past the timetable's last day. Example:
	/// with Friday as last day, a Saturday gives the next Monday.
	/// </summary>
	private DateTime GetFirstDate()
	{
		DateTime now = DateTime.Now;
		if (DatetimeHelper.ToInt(now.DayOfWeek) > TimetableSettings.GetTimetableLastDay(now))
		{
			now = now.StartOfWeek(DayOfWeek.Monday).AddDays(7.0);
		}
		return now;
	}

	protected override async void OnSave()
	{
		await Save();
	}

	/// <summary>
	/// Posts the selected items of the whole loaded week, not just the shown day, together with
	/// SelectedDate and the copy-to-month-end flag.
	/// </summary>
	private async Task Save()
	{
		if (_IsSending)
		{
			return;
		}
		using (UserDialogs.Instance.Loading(ResourceStrings.Saving))
		{
			_IsSending = true;
			if (SelectedFilter.SelectedType == FilterType.Pupil || SelectedFilter.SelectedType == FilterType.CurrentUser)
			{
				// The button stays off after success until the next edit; the failure branch
				// switches it back on, which callers read as failure.
				IsSaveButtonEnabled = false;
				List<MenuEditModel> menuModels = (from x in NotFilteredItems
					where x.IsSelected
					select new MenuEditModel
					{
						Date = x.Date,
						Name = x.Name,
						Amount = x.Amount,
						MenuGroupID = x.MealGroupId,
						MenuGroupTimeID = x.MealGroupTimeId,
						MenuGroupTypeID = x.MealGroupTypeId
					}).ToList();
				int personId = SelectedFilter.SelectedType == FilterType.Pupil ? SelectedFilter.SelectedID : 0;
				ExchangeResult<bool> obj = await ServiceHelper.GetService<IMealService>().SaveMenuPupilEdit(menuModels, personId, SelectedDate, CopyOrdersToEndMonth);
				if (obj != null && obj.Content)
				{
					// Tracking is re-hooked so edits made after a successful save enable the
					// button again.
					NotFilteredItems.ForEach(delegate(MenuPupilEdit x)
					{
						x.TrackChanges = true;
						x.OnChanged = delegate
						{
							IsSaveButtonEnabled = true;
						};
					});
				}
				else
				{
					IsSaveButtonEnabled = true;
					UserDialogs.Instance.Alert(ResourceStrings.UnableToSavePleaseTryAgain, ResourceStrings.UnsavedChanges, ResourceStrings.OK);
				}
			}
			_IsSending = false;
		}
	}

	private async void OnShowCatalog()
	{
		await this.PushPageModel<MealCatalogViewModel, MealCatalogPage>();
	}
}
