/*
 * Backs a popup that shows a header and body text, with bindable properties that raise change
 * notifications through SetField. The cancel command closes the topmost popup on the Mopups stack.
 * The copy command puts the body text on the system clipboard, shows a toast, and reports any
 * failure to Sentry with the text attached.
 */
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Mopups.Services;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Resx;
using Sentry;
using System;
using System.Linq;
using System.Windows.Input;
using Acr.UserDialogs;

namespace SchoolApp.Base.Popups;

public class InformationViewModel : PropertyChangedBase
{
    #region Constructors

    public InformationViewModel(string headerText, string text, bool showCopyToClipboard = true)
    {
        HeaderText = headerText;
        Text = text;
        ShowCopyToClipboard = showCopyToClipboard;
    }

    #endregion Constructors

    #region Commands

    /// <summary>
    /// A new Command instance is built on each read of this property.
    /// </summary>
    public ICommand CancelCommand => new Microsoft.Maui.Controls.Command(OnCancel);

    #endregion Commands

    #region Procedures

    private async void OnCancel()
    {
        // The stack is checked first, so PopAsync is called only when some popup is open.
        if (MopupService.Instance.PopupStack.Any())
        {
            await MopupService.Instance.PopAsync();
        }
    }

    #endregion Procedures

    public ICommand CopyToClipboardCommand => new Microsoft.Maui.Controls.Command(OnCopyToClipboard);

    #region Properties

    private string _HeaderText;

    public string HeaderText { get => _HeaderText; set => SetField(ref _HeaderText, value, nameof(HeaderText)); }

    private string _Text;

    public string Text { get => _Text; set => SetField(ref _Text, value, nameof(Text)); }

    private bool _ShowCopyToClipboard;

    public bool ShowCopyToClipboard { get => _ShowCopyToClipboard; set => SetField(ref _ShowCopyToClipboard, value, nameof(ShowCopyToClipboard)); }

    #endregion Properties

    /// <summary>
    /// As async void, this method gives callers no task to observe, so exceptions from the
    /// clipboard write or the toast are caught here.
    /// </summary>
    public async void OnCopyToClipboard()
    {
        try
        {
            await Clipboard.SetTextAsync(Text);
            UserDialogs.Instance.Toast(ResourceStrings.CopiedToClipboard, TimeSpan.FromSeconds(Session.Session.USERDIALOGS_TOAST_DURATION));
        }
        catch (Exception ex)
        {
            SentrySdk.ConfigureScope(scope =>
            {
                // Storing the text as a scope extra before capture puts the content that failed to
                // copy into the report.
                scope.SetExtra("text", this.Text);
                SentrySdk.CaptureException(ex);
            });

        }
    }
}
