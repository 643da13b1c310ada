/*
 * Backs a popup that shows a web page under a header, with an optional file list and optional
 * extra and external-browser buttons. The constructor reads the external-browser flag from the
 * session's app configuration. The caller sets the other properties, which are assigned through
 * SetField. Commands open the page or a file URL through RestServiceClient, or pop the topmost
 * popup.
 */
using SchoolApp.Shared.Helpers;
using SchoolApp.Base.ViewModels;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using SchoolApp.Base.RestService;
using System.Collections.Generic;
using System.Linq;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Session;

namespace SchoolApp.Base.Popups;

public class WebViewViewModel : PropertyChangedBase
{
    public WebViewViewModel()
    {
        AdditionalButtonText = string.Empty;
        // A missing session service, school data, style or configuration at any step yields false.
        HasExternalBrowserButton = ServiceHelper.GetService<ISession>()?.SchoolDataModel?.AppStyle?.AppConfigurationModel?.HasExternalBrowserButton ?? false;
    }

    #region Properties

    /// <summary>
    /// Unlike the other properties, this one is assigned directly rather than through SetField.
    /// </summary>
    public List<FileStorageModel> Files { get; set; }

    public bool ShowFiles
    {
        get => _ShowFiles;
        set => SetField(ref _ShowFiles, value);
    }

    public string HeaderText
    {
        get => _HeaderText;
        set => SetField(ref _HeaderText, value);
    }

    public string WebPageURL
    {
        get => _WebPageURL;
        set => SetField(ref _WebPageURL, value);
    }

    public bool HasExternalBrowserButton
    {
        get => _HasExternalBrowserButton;
        set => SetField(ref _HasExternalBrowserButton, value);
    }

    public bool HasAdditionalButton
    {
        get => _HasAdditionalButton;
        set => SetField(ref _HasAdditionalButton, value);
    }

    public string AdditionalButtonText
    {
        get => _AdditionalButtonText;
        set => SetField(ref _AdditionalButtonText, value);
    }

    #endregion

    #region ICommand

    /// <summary>
    /// The caller must assign this command; it stays null otherwise.
    /// </summary>
    public ICommand AdditionalButtonCommand { get; set; }

    /// <summary>
    /// Each read of the getter builds a new Command instance.
    /// </summary>
    public ICommand CloseCommand => new Command(OnClose);

    public ICommand DownloadFileCommand => new Command<FileStorageModel>(OnDownloadFile);


    public ICommand ExternalBrowserButtonCommand => new Command(async () =>
    {
        await RestServiceClient.OpenUrlAsync(WebPageURL);
    });

    public async void OnClose()
    {
        // Pops only when a popup is open, and then only the topmost one.
        if (Mopups.Services.MopupService.Instance.PopupStack.Any())
            await Mopups.Services.MopupService.Instance.PopAsync();
    }
    /// <summary>
    /// The file argument must be non-null, since its StorageURL is read directly.
    /// </summary>
    public async void OnDownloadFile(FileStorageModel file)
    {
        await RestServiceClient.OpenFileAsync(file.StorageURL);
    }

    #endregion

    #region Private Vars

    private bool _ShowFiles;
    private string _HeaderText;
    private string _WebPageURL;
    private bool _HasExternalBrowserButton;
    private bool _HasAdditionalButton;
    private string _AdditionalButtonText;

    #endregion
}
