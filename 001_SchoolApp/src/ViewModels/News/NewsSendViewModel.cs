/*
 * Lets a user compose a news item for one class, attach photos and files, and submit it. Init
 * fills the draft from the init data and the session, and it must run before any command, because
 * every handler reads Classes, NewsItem or Attachments. The class picker and the photo and file
 * editors work through callbacks (applySelectedResult, UpdatePhotos, UpdateFiles), which write
 * back into NewsItem and Attachments. OnSend then checks the draft, packs it into a NewsSendModel,
 * posts it and navigates back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Localization;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;
using SchoolApp.Base.RestService;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Models.PickerModels;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Shared.Helpers;
using SchoolApp.Shared.Models;
using SchoolApp.ViewModels.Page.Editors;
using Sentry;

namespace SchoolApp.ViewModels.News;

public class NewsSendViewModel : BasePageModel
{
	#region Properties

	private Models.News _NewsItem;
	public Models.News NewsItem
	{
		get { return _NewsItem; }
		set
		{
			_NewsItem = value;
			RaisePropertyChanged("NewsItem");
		}
	}

	private List<Class> _Classes;
	public List<Class> Classes
	{
		get { return _Classes; }
		set
		{
			_Classes = value;
			RaisePropertyChanged("Classes");
		}
	}

	private AttachmentsModel _Attachments;

	public AttachmentsModel Attachments
	{
		get { return _Attachments; }
		set
		{
			_Attachments = value;
			RaisePropertyChanged("Attachments");
		}
	}

	/// <summary>
	/// Set in Init to a fifth of the screen width, so a width of 400 gives 80. It raises no change
	/// notification, so bindings only see the value Init set.
	/// </summary>
	public double ItemHeight { get; set; }

	#endregion Properties

	/// <summary>
	/// Each read of these command properties builds a new Command instance.
	/// </summary>
	public ICommand SendCommand
	{
		get { return new Command(OnSend); }
	}

	public ICommand SelectClassCommand
	{
		get { return new Command(async () => await OnSelectClass()); }
	}

	public ICommand ShowFileCommand
	{
		get { return new Command<ExtendedFileStorageModel>(OnShowFile); }
	}

	public ICommand ShowPhotoCommand
	{
		get { return new Command<ExtendedFileStorageModel>(OnShowPhoto); }
	}

	public override void Init(object initData)
	{
		base.Init(initData);

		var data = initData as NewsSendViewModelInitData;
		Classes = data.Classes;
		// The draft starts on the first class, or on null when Classes is empty. Parents and
		// pupils are on and teachers are off. The teacher option is shown only when every link of
		// the settings chain exists and CreateNewsForTeachers is true. The relevant date is one
		// month ahead, so a day in March gives the same day in April.
		NewsItem = new Models.News
		{
			Class = Classes.FirstOrDefault(),
			IsForParents = true,
			IsForPupils = true,
			IsForTeachers = false,
			IsForTeachersVisible = ServiceHelper.GetService<ISession>().School?.SchoolSettings?.PersonSettings?.CreateNewsForTeachers ?? false,
			RelevantDate = DateTime.Today.AddMonths(1)
		};
		Attachments = new AttachmentsModel();
		ItemHeight = App.ScreenWidth / 5;

		// The two top menu buttons open the photo editor and the file editor.
		TopMenuCommands = new List<TopMenuCommand>()
		{
			new TopMenuCommand("\uF030", new Command(OnEditPhoto)),
			new TopMenuCommand("\uF15B", new Command(OnEditFile)),
		};
	}

	private async void OnSend()
	{
		// Nothing is sent unless the message and title hold non-whitespace text and a class is
		// set; otherwise only a validation alert appears.
		if (!string.IsNullOrWhiteSpace(NewsItem.Message) && !string.IsNullOrWhiteSpace(NewsItem.Title) && NewsItem.Class != null)
		{
			// The attachment wrappers are reduced to their FileStorageModel. Photos go into the
			// model's Attachments field and files go into Files.
			List<FileStorageModel> photos = Attachments.Photos.Select(x => x.FileStorageModel).ToList();
			List<FileStorageModel> files = Attachments.Files.Select(x => x.FileStorageModel).ToList();

			// The loading dialog stays up through both the post and the navigation back, and it
			// closes when the using block ends.
			using (Acr.UserDialogs.UserDialogs.Instance.Loading(ResourceStrings.Sending))
			{
				var newsSendModel = new NewsSendModel()
				{
					ClassID = NewsItem.Class.Id,
					Message = NewsItem.Message,
					Title = NewsItem.Title,
					IsForParents = NewsItem.IsForParents,
					IsForPupils = NewsItem.IsForPupils,
					IsForTeachers = NewsItem.IsForTeachers,
					Files = files,
					Attachments = photos,
					RelevantDate = NewsItem.RelevantDate
				};
				await ServiceHelper.GetService<INewsService>().AddClassNews(newsSendModel);
				// The page goes back only after AddClassNews has completed.
				await PageNavigation.BackAsync();
			}
		}
		else
		{
			await DisplayAlert(ResourceStrings.Validation, ResourceStrings.HeaderMessageAndClassCannotBeBlank, ResourceStrings.OK);
		}
	}

	private async Task OnSelectClass()
	{
		List<ItemModel> items = Classes.Select(x => new ItemModel()
		{
			ItemID = x.Id,
			ItemName = x.Name,
			FilterType = Synchronization.FilterType.None
		}).ToList();

		// With no classes the picker is never shown.
		if (items.Any())
		{
			// The picker starts on the item that matches the current class. When the class is null
			// or matches nothing, it starts on items[0].
			ItemModel selectedItem = items.FirstOrDefault(x => x.ItemID == NewsItem.Class?.Id) ?? items[0];

			ItemFilterPickerModel itemFilterModel = new ItemFilterPickerModel();
			itemFilterModel.Init(items, selectedItem, LocalizationHelper.Class, LocalizationHelper.Classes, applySelectedResult);
			await (CurrentPage as BasePage).ShowPicker(itemFilterModel);
		}
	}

	/// <summary>
	/// Called back by the picker. It looks the class up by ItemID; if no class matches,
	/// NewsItem.Class becomes null, and OnSend then fails validation.
	/// </summary>
	private Task applySelectedResult(ItemModel selectedItem)
	{
		Class selectedClass = Classes.FirstOrDefault(x => x.Id == selectedItem.ItemID);

		NewsItem.Class = selectedClass;

		return Task.CompletedTask;
	}

	private async void OnShowPhoto(ExtendedFileStorageModel model)
	{
		// The page stays busy while the viewer opens. Exceptions are reported to Sentry and not
		// rethrown.
		using (new BusyHelper(this, ResourceStrings.Downloading))
		{
			try
			{
				var coll = Attachments.Photos;
				// The index of the tapped photo makes the viewer open on it. The list passed in
				// keeps the same order as coll, so the index lines up.
				int index = coll.IndexOf(model);
				await PopupPageNavigation.NavigateAsync<ImageViewerPopupPage>(new ImageViewerPopupPage(new ImageViewerViewModel(coll.Select(x => x.FileStorageModel).ToList(), index)));
			}
			catch (Exception ex)
			{
				SentrySdk.CaptureException(ex);
			}
		}
	}

	private async void OnShowFile(ExtendedFileStorageModel model)
	{

		await RestServiceClient.OpenFileAsync(model.FileStorageModel.StorageURL);
	}

	private async void OnEditPhoto()
	{
		var photos = Attachments.Photos.Select(x => x.FileStorageModel).ToList();

		// The editor gets the current photos and calls UpdatePhotos with the edited list when it
		// is applied.
		var initData = new PhotoEditorInitData
		{
			ID = 0,
			HeaderText = ResourceStrings.Photo,
			Images = photos,
			StoreFileType = Shared.Helpers.StoreFileType.News,
			ApplyAction = UpdatePhotos
		};

		await this.PushPageModel<PhotoEditorViewModel, Base.Page.Editors.PhotoEditorPage>(initData);
	}

	private void UpdatePhotos(List<Shared.Helpers.FileStorageModel> photos)
	{
		using (new BusyHelper(this, ResourceStrings.View_Loading))
		{
			// An empty collection is replaced outright. A non-empty one is cleared and refilled in
			// place, so the existing instance is kept. RefreshPhotos runs after either branch.
			if (Attachments.Photos.Count == 0)
			{
				Attachments.Photos = new System.Collections.ObjectModel.ObservableCollection<ExtendedFileStorageModel>(photos.ToExtendedList());
			}
			else
			{
				Attachments.Photos.Clear();
				var items = photos.ToExtendedList();
				foreach (ExtendedFileStorageModel ex in items)
				{
					Attachments.Photos.Add(ex);
				}
			}
			Attachments.RefreshPhotos();
		}
	}

	private async void OnEditFile()
	{
		var Files = Attachments.Files.Select(x => x.FileStorageModel).ToList();

		var initData = new FileEditorInitData
		{
			ID = 0,
			HeaderText = ResourceStrings.File,
			Files = Files,
			StoreFileType = Shared.Helpers.StoreFileType.News,
			ApplyAction = UpdateFiles
		};

		await this.PushPageModel<FileEditorViewModel, Base.Page.Editors.FileEditorPage>(initData);
	}

	/// <summary>
	/// Same replace-or-refill step as UpdatePhotos, but for Files and with no refresh call.
	/// </summary>
	private void UpdateFiles(List<Shared.Helpers.FileStorageModel> files)
	{
		using (new BusyHelper(this, ResourceStrings.View_Loading))
		{
			if (Attachments.Files.Count == 0)
			{
				Attachments.Files = new System.Collections.ObjectModel.ObservableCollection<ExtendedFileStorageModel>(files.ToExtendedList());
			}
			else
			{
				Attachments.Files.Clear();
				var items = files.ToExtendedList();
				foreach (ExtendedFileStorageModel ex in items)
				{
					Attachments.Files.Add(ex);
				}
			}
		}
	}
}

/// <summary>
/// Carries the classes that fill the picker and give the draft its default class.
/// </summary>
public class NewsSendViewModelInitData
{
	public List<Class> Classes { get; set; }
}
