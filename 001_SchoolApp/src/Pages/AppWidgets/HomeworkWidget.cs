/*
 * Turns the daybook part of calendar widget data into a short list of homework rows, each with a
 * review status, for a home widget. The calendar calls WidgetDataUpdated. For daybook fetches it
 * rebuilds Items, capped by VisibleAmount, fires DataUpdated and sets the empty-state text.
 * HasItems is recomputed on every call and returned.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using SchoolApp.Base.Page;
using SchoolApp.Base.ViewModels;
using SchoolApp.Pages.AppCalendarWidget;
using SchoolApp.Pages.PupilDaybook;
using SchoolApp.Resx;
using SchoolApp.Synchronization;
using SchoolApp.ViewModels.PupilDaybook;
using Command = Microsoft.Maui.Controls.Command;

namespace SchoolApp.Pages.AppWidgets
{
	public class HomeworkWidgetViewModel : PropertyChangedBase, ICalendarWidgetView
	{
		/// <summary>
		/// Zero or less means no cap. For example, 5 with 8 homeworks keeps the first 5.
		/// </summary>
		public int VisibleAmount { get; set; }
		public Action DataUpdated { get; set; }
        public HomeworkWidgetViewModel()
        {
        }

        private ObservableCollection<HomeworkModel> _Items;
        public ObservableCollection<HomeworkModel> Items
        {
	        get => _Items;
	        set => SetField(ref _Items, value);
        }

        private bool _HasItems;
        public bool HasItems
        {
	        get => _HasItems;
	        set => SetField(ref _HasItems, value);
        }

        private string _NoItemsText;
        public string NoItemsText
        {
	        get => _NoItemsText;
	        set => SetField(ref _NoItemsText, value);
        }

        /// <summary>
        /// A new command is built each time this property is read.
        /// </summary>
        public ICommand SeeAllCommand => new Command(async () => await PageNavigation.NavigateAsync<PupilLessonTaskViewModel, PupilLessonTaskPage>());

		#region Implementation of ICalendarWidgetView

		/// <summary>
		/// Other fetch types leave Items unchanged but still refresh and return HasItems.
		/// </summary>
		public bool WidgetDataUpdated(CalendarWidgetFetchType type, CalendarWidgetData widgetData, SelectedFilter filter, DateTime date)
		{
			if (type == CalendarWidgetFetchType.Daybook)
			{
				// Rows whose last homework is null or empty are skipped. Marked maps to Reviewed;
				// otherwise an answer gives NotReviewed, and no answer gives NotAnswered.
				var homeworks = widgetData.DaybookItems.Where(x => !string.IsNullOrEmpty(x.LastHomework?.Homework)).Select(x => new HomeworkModel
				{
					Homework = x.LastHomework.Homework,
					LessonName = x.DisciplineName,
					HomeworkStatus = x.LastHomework.HomeworkStatus == Shared.Models.HomeworkStatus.Marked ? HomeworkStatus.Reviewed : (x.LastHomework.HasAnswer ? HomeworkStatus.NotReviewed : HomeworkStatus.NotAnswered)
				}).ToList();

				if (VisibleAmount > 0 && homeworks.Count > VisibleAmount)
				{
					homeworks = homeworks.Take(VisibleAmount).ToList();
				}

				// The collection is created on the first call and then cleared and refilled, so
				// bound views keep the same instance.
				if (Items == null)
				{
					Items = new ObservableCollection<HomeworkModel>(homeworks);
				}
				else
				{
					Items.Clear();
					foreach (var lastHomework in homeworks)
					{
						Items.Add(lastHomework);
					}
				}

				DataUpdated?.Invoke();
				// Today uses the lowercase localized word; other dates show as day.month, for
				// example 03.09.
				NoItemsText = string.Format(ResourceStrings.NoHomeworkOnDay, (date.Date == DateTime.Today ? ResourceStrings.Today.ToLower() : date.ToString("dd.MM")));
			}

			// Items stays null until a daybook fetch arrives, and null counts as empty.
			HasItems = Items?.Any() ?? false;
			return HasItems;
		}

		#endregion
	}

	public class HomeworkModel : PropertyChangedBase
	{
		private string _LessonName;
		public string LessonName
		{
			get => _LessonName;
			set => SetField(ref _LessonName, value);
		}

		private string _Homework;
		public string Homework
		{
			get => _Homework;
			set => SetField(ref _Homework, value);
		}

		private HomeworkStatus _HomeworkStatus;
		public HomeworkStatus HomeworkStatus
		{
			get => _HomeworkStatus;
			set => SetField(ref _HomeworkStatus, value);
		}
	}
}
