using System.Windows.Input;
using Microsoft.Maui.Controls;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Locks;
using SchoolApp.Base.Page;
using SchoolApp.Base.ViewModels;
using SchoolApp.RestService;
using SchoolApp.Shared.Models.App.Page;

namespace SchoolApp.Pages.AppWidgets;

/// <summary>
/// Home-screen widget model for the latest news; loads the service's short list (getLast) and
/// opens a news item or the whole news list on tap.
/// </summary>
public class NewsWidgetViewModel : PropertyChangedBase, IRefreshableViewModel
{
    private readonly PreventMultipleOpenLock _PreventMultipleOpenLock;
    private List<Models.News> _Items;

    public Action<bool> OnLoadFinished;

    public NewsWidgetViewModel()
    {
        _PreventMultipleOpenLock = new PreventMultipleOpenLock();
    }

    /// <summary>
    /// Opens the news list, the same page the News menu entry opens.
    /// </summary>
    public ICommand OpenCommand => new Command(async () =>
    {
        await _PreventMultipleOpenLock.Execute(async () =>
            await PageNavigation.NavigateAsync(AppPageType.News));
    });

    /// <summary>
    /// Opens one news item, as a tap in the news list does.
    /// </summary>
    public ICommand OpenNewsCommand => new Command<Models.News>(async item =>
    {
        await _PreventMultipleOpenLock.Execute(async () =>
            await PageNavigation.NavigateAsync<ViewModels.News.NewsViewModel, News.NewsPage>(item));
    });

    public List<Models.News> Items
    {
        get => _Items;
        set => SetField(ref _Items, value);
    }

    /// <summary>
    /// Items is left as it was when the service returns null, so OnLoadFinished reports whether the
    /// last list held any news.
    /// </summary>
    public async Task RefreshAsync()
    {
        await ServiceHelper.GetService<INewsService>().GetNewsList(false, news =>
        {
            if (news != null)
            {
                Items = news.Select(x => new Models.News()
                {
                    Id = x.ID,
                    Title = x.Title,
                    Message = x.Message,
                    CreatedDate = x.CreatedDate,
                    CreatedDateString = x.CreatedDate.ToShortDateString(),
                    IsNew = !x.IsReceived,
                    IsFixed = x.IsFixed,
                    Model = x,
                    AllImages = x.ImageList,
                    ImageURL = x.ImageList?.FirstOrDefault()?.StorageURL
                }).ToList();
            }
            OnLoadFinished?.Invoke(Items != null && Items.Any());
        }, true);
    }
}
