/*
 * Builds a widget caption from the TextWidget's text in the stored locale and fills the [FullName]
 * placeholder. RefreshAsync repeats this synchronously.
 */
using Microsoft.Maui.Storage;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Shared.Models.App.Page;
using SchoolApp.Synchronization;

namespace SchoolApp.Pages.AppWidgets;

public class TextWidgetViewModel : PropertyChangedBase, IRefreshableViewModel
{
    private TextWidget _widget;
    private string _Caption;

    public TextWidgetViewModel(TextWidget widget)
    {
        _widget = widget;
        Initialize();
    }

    public Task RefreshAsync()
    {
        Initialize();
        return Task.CompletedTask;
    }

    private void Initialize()
    {
        // Uses SchoolHelper.DefaultLocale when no locale is stored.
        var locale = Preferences.Get(AccountManager.LOCALE_KEY, SchoolHelper.DefaultLocale);
        Caption = _widget.Text?.GetTranslation(locale);
        // Replace swaps every occurrence. With no current user the placeholder is removed, so
        // "Hello, [FullName]" becomes "Hello, ".
        if (Caption?.Contains("[FullName]") == true)
            Caption = Caption.Replace("[FullName]", AccountManager.Instance.CurrentUser?.FullName);
    }

    public string Caption
    {
        get => _Caption;
        set => SetField(ref _Caption, value);
    }
}
