/*
 * Shows one news item with its images, files and reaction buttons. Init takes the News, shows
 * reactions only for someone who has not yet reacted and is not the author, and decides whether
 * files are listed. Each time the view appears, the images are rebuilt, ImagesPrepared fires, and
 * an unreceived item is marked received on the server, after which the notification counts
 * refresh. A file is first opened, and it is downloaded only if opening fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Sentry;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.RestService;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.RestService;
using SchoolApp.Shared.Helpers;
using SchoolApp.Shared.Models;
using SchoolApp.ViewModels.Page.Editors;

namespace SchoolApp.ViewModels.News;

public class NewsViewModel : BasePageModel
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

	private System.Collections.ObjectModel.ObservableCollection<Shared.Helpers.FileStorageModel> _TimetableImages;
	public System.Collections.ObjectModel.ObservableCollection<Shared.Helpers.FileStorageModel> TimetableImages
	{
		get { return _TimetableImages; }
		set
		{
			_TimetableImages = value;
			RaisePropertyChanged("TimetableImages");
		}
	}

	private bool _ShowReaction;

	public bool ShowReaction
	{
		get { return _ShowReaction; }
		set
		{
			_ShowReaction = value;
			RaisePropertyChanged("ShowReaction");
		}
	}

	public List<FileStorageModel> Files { get; set; }

	private bool _ShowFiles;
	public bool ShowFiles
	{
		get { return _ShowFiles; }
		set
		{
			_ShowFiles = value;
			RaisePropertyChanged("ShowFiles");
		}
	}

	#endregion Properties

	/// <summary>
	/// Invoked on each appearance, right after TimetableImages has been refilled.
	/// </summary>
	public Action ImagesPrepared;

	public ICommand AddReaction1Command
	{
		get { return new Command(OnAddReaction1); }
	}

	public ICommand AddReaction2Command
	{
		get { return new Command(OnAddReaction2); }
	}

	public ICommand AddReaction3Command
	{
		get { return new Command(OnAddReaction3); }
	}

	public ICommand DownloadFileCommand
	{
		get { return new Command<FileStorageModel>(OnDownloadFile); }
	}

	public override void Init(object initData)
	{
		base.Init(initData);

		NewsItem = initData as Models.News;
		TimetableImages = new System.Collections.ObjectModel.ObservableCollection<FileStorageModel>();

		var model = NewsItem.Model;
		// When Model is null, ShowReaction and ShowFiles keep their default false.
		if (model != null)
		{
			ShowReaction = !model.HasReaction && model.UserID != Synchronization.AccountManager.Instance.CurrentUser?.ID;
			Files = model.FileList;
			// ShowFiles is false when Files is null or empty.
			ShowFiles = Files?.Any()  ?? false;
		}
	}

	public override void ViewIsAppearing(object sender, EventArgs e)
	{
		base.ViewIsAppearing(sender, e);

		// The images are reloaded on every appearance, clearing first, so a page that
		// appears again shows each image once.
		TimetableImages.Clear();
		if (NewsItem.AllImages != null)
		{
			foreach (var item in NewsItem.AllImages)
			{
				TimetableImages.Add(item);
			}
		}
		ImagesPrepared?.Invoke();
		// Started without being awaited, so the page continues before the server replies.
		changeNewsStatus();
	}

	private async void changeNewsStatus()
	{
		var model = NewsItem.Model;
		// Received items and offline sessions skip the call. An offline, unreceived item is
		// therefore tried again on the next appearance.
		if (model != null && !model.IsReceived)
		{
			if (Synchronization.SyncManager.Instance.IsOnlineAndAuthenticated)
			{
				await ServiceHelper.GetService<INewsService>().ChangeStatus(model.ID);
				// The notification counts refresh only after ChangeStatus has completed.
				ServiceHelper.GetService<ISession>().UpdateNotificationNumbers(false, ConnectionMissingAction.InternetConnectionPage, false);
			}
		}
	}

	private async void OnAddReaction1()
	{
		var model = NewsItem.Model;
		if (model != null && Synchronization.SyncManager.Instance.IsOnlineAndAuthenticated)
		{
			await ServiceHelper.GetService<INewsService>().AddReaction(model.ID, NewsReaction.WellDone);
		}
		// The buttons are hidden even when nothing was posted, that is when offline or when Model
		// is null.
		ShowReaction = false;
	}

	private async void OnAddReaction2()
	{
		var model = NewsItem.Model;
		if (model != null && Synchronization.SyncManager.Instance.IsOnlineAndAuthenticated)
		{
			await ServiceHelper.GetService<INewsService>().AddReaction(model.ID, NewsReaction.Appreciation);
		}
		ShowReaction = false;
	}

	private async void OnAddReaction3()
	{
		var model = NewsItem.Model;
		if (model != null && Synchronization.SyncManager.Instance.IsOnlineAndAuthenticated)
		{
			await ServiceHelper.GetService<INewsService>().AddReaction(model.ID, NewsReaction.Congratulation);
		}
		ShowReaction = false;
	}

	public async void OnDownloadFile(FileStorageModel file)
	{
		var res = await RestServiceClient.OpenFileAsync(file.StorageURL);
		// A false result from OpenFileAsync falls back to downloading the file under its own name
		// and content type.
		if(!res)
		{
			await FileHelper.DownloadFile(file.StorageURL, file.Name, Shared.Helpers.FileStorageType.News, file.ContentType);
		}
	}
}
