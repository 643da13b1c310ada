/*
 * Shows a teacher the homework they have set, along with pupils' answers and marks, as one list
 * with the newest first. When the selected pupil changes, the list is reloaded unless payment is
 * required. It is also reloaded after a homework popup closes. Each reload asks ITimetableService
 * for a TeacherHomeworkModel, keeps it in _TeacherHomeworkModel, and rebuilds Items from it in
 * FilterList. FilterList merges regular, workshop and course homework into one TeacherHomework
 * list, sorts it by day and refills the existing collection.
 */
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Pages.Teachers;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Shared.Helpers;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SchoolApp.ViewModels.Teachers;
public class TeacherHomeworkListViewModel : BasePupilPageModel
{
	#region Variables
	/// <summary>
	/// Bound list shown by the page; FilterList refills this same instance rather than replacing
	/// it.
	/// </summary>
	private ObservableCollection<TeacherHomework> _Items;
	/// <summary>
	/// Last model returned by the service; FilterList rebuilds Items from it, and it stays null
	/// until a fetch succeeds.
	/// </summary>
	private TeacherHomeworkModel _TeacherHomeworkModel;
	/// <summary>
	/// Set while a popup is being opened, so a second tap during that await is ignored.
	/// </summary>
	private bool _isNavigating = false;
	#endregion

	#region Methods

	/// <summary>
	/// Limits the inherited filter to teachers; FilterList only fills the list when the Teacher
	/// type is selected.
	/// </summary>
	protected override List<FilterType> FetchTypes => new()
	{
		FilterType.Teacher
	};

	#endregion

	#region Properties       
		public ObservableCollection<TeacherHomework> Items
		{
			get {
				return _Items;
			}
			set
			{
				_Items = value;
				RaisePropertyChanged(nameof(Items));
			}
		}

    public override void Init(object initData)
    {
		// Items starts empty before the base initialisation runs, so bindings never see a null
		// list.
		Items = new();
		base.Init(initData);
    }

    protected override async Task onPupilChanged(bool initial)
	{
		// When payment is required nothing is fetched; on later pupil changes the old rows are
		// cleared so another pupil's homework does not stay visible.
		if (RequirePayment)
		{
			if(!initial)
			{
				Items?.Clear();
			}
			return;
		}
		await fetchAndFilterList(initial);
	}

    #endregion

    #region Commands
    public ICommand SelectItemCommand => new Command<TeacherHomework>(async (item) =>
	{
        if (_isNavigating)
        {
            return; 
        }
        // The finally clears the flag as soon as NavigateAsync returns or throws, not when the
        // popup closes.
        try
        {
            _isNavigating = true;

            if (item is not null)
            {
                var page = new TeacherHomeworkPopupPage(item); 
                page.Disappearing += TeacherHomeworkPopupPage_Disappearing;
                await PopupPageNavigation.NavigateAsync(page);
            }
        }
        finally
        {
            _isNavigating = false;
        }
    });

	/// <summary>
	/// Reloads the list after the popup closes; async void because it is an event handler.
	/// </summary>
	private async void TeacherHomeworkPopupPage_Disappearing(object sender, EventArgs e)
	{
		await fetchAndFilterList(false);
	}

	private async Task fetchAndFilterList(bool initial)
	{
		// The callback gets the fetched model; a null model on the first load leaves the list as
		// it was, and on a reload it empties the list.
		await ServiceHelper.GetService<ITimetableService>().GetTeacherHomeworks(SelectedFilter.SelectedID, (homeworkModel) =>
		{
			if(homeworkModel is not null)
			{
                _TeacherHomeworkModel = homeworkModel;
				FilterList();
            }
			else if (!initial)
			{
				Items?.Clear();
			}
		});
    }

	public void FilterList()
	{
		// Does nothing until a model has been fetched or while a non-teacher filter is selected.
		if (SelectedFilter?.SelectedType == FilterType.Teacher && _TeacherHomeworkModel is not null)
		{
			// Any null source collection becomes an empty list. Attachments are split into Photos
			// (IsImage) and Files (the rest). ShowMarkComment is true only when the model allows
			// comments and the item has a mark type.
			var items2 = _TeacherHomeworkModel.Homeworks?.Select(x => new TeacherHomework
			{
				ClassName = x.ClassName,
				HomeworkLessonModel = x,
				Day = x.Day,
				DisciplineName = x.DisciplineName,
				Topic = x.Topic,
				Homework = x.Homework,
				HomeworkAnswer = x.HomeworkAnswer,
				PupilFullName = x.PupilFullName,
				Mark = x.Mark,
				MarkComment = x.MarkComment,
				ShowMarkComment = _TeacherHomeworkModel.ShowMarkComment && x.HomeworkMarkType is not null,
				MarkTypeName = ResourceStrings.DiaryMark+ " - "+ x.HomeworkMarkType?.Name,
				HomeworkMarkType = x.HomeworkMarkType,
				Files = x.HomeworkAnswerFiles?.Where(b => !b.IsImage()).ToList() ?? new(),
				Photos = x.HomeworkAnswerFiles?.Where(c => c.IsImage()).ToList() ?? new()
			}).ToList() ?? new();

			var items = items2;

			// Workshop entries take their DisciplineName from WorkshopName and carry no mark
			// fields.
			items.AddRange(_TeacherHomeworkModel.WorkshopHomeworks?.Select(x => new TeacherHomework
			{
				ClassName = x.ClassName,
				WorkshopHomeworkLessonModel = x,
				Day = x.Day,
				DisciplineName = x.WorkshopName,
				Topic = x.Topic,
				Homework = x.Homework,
				HomeworkAnswer = x.HomeworkAnswer,
				PupilFullName = x.PupilFullName,
				HomeworkMarkType = null,
				Files = x.HomeworkAnswerFiles?.Where(d => !d.IsImage()).ToList() ?? new(),
				Photos = x.HomeworkAnswerFiles?.Where(h => h.IsImage()).ToList() ?? new()
			}).ToList() ?? new());

			items.AddRange(_TeacherHomeworkModel.CourseHomeworks?.Select(x => new TeacherHomework
			{
				ClassName = x.ClassName,
				CourseHomeworkLessonModel = x,
				Day = x.Day,
				DisciplineName = x.DisciplineName,
				Topic = x.Topic,
				Homework = x.Homework,
				HomeworkAnswer = x.HomeworkAnswer,
				PupilFullName = x.PupilFullName,
				Mark = x.Mark,
				MarkComment = x.MarkComment,
				ShowMarkComment = _TeacherHomeworkModel.ShowMarkComment && x.HomeworkMarkType is not null,
				MarkTypeName = ResourceStrings.DiaryMark + " - " + x.HomeworkMarkType?.Name,
				HomeworkMarkType = x.HomeworkMarkType,
				Files = x.HomeworkAnswerFiles?.Where(b => !b.IsImage()).ToList() ?? new(),
				Photos = x.HomeworkAnswerFiles?.Where(c => c.IsImage()).ToList() ?? new()
			}).ToList() ?? new());

			// Newest day comes first, and items without a day sort last because null becomes
			// DateTime.MinValue; for example, days 03.05, none and 10.05 end up as 10.05, 03.05,
			// none.
			items = items.OrderByDescending(x => x?.Day ?? DateTime.MinValue).ToList();

			// Two-digit day and month, so 7 March shows as "07.03"; a null day gives an empty
			// string.
			items.ForEach(x => 
				x.DayString = x.Day?.ToString("dd.MM") ?? ""
				);

			if(this.Items is null)
			{
				this.Items = new(items);
			}
			else
			{
				// Clearing and re-adding keeps the bound collection instance, so the view updates
				// through collection-change events.
				this.Items.Clear();
				foreach (var item in items)
				{
					Items.Add(item);
				}
			}
		}
    }

    #endregion
}
