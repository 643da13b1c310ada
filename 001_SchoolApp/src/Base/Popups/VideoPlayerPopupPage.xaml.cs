/*
 * Plays the video at the given URL in a popup whose buttons bind to this page's own commands.
 * Closing and opening externally both disconnect the player's handler before popping the popup,
 * and the external path then passes the same URL to the system launcher. Expand switches between
 * fitting and filling.
 */
using CommunityToolkit.Maui.Core.Primitives;
using Mopups.Services;
using Sentry;
using System.Windows.Input;

namespace SchoolApp.Base.Popups;

public partial class VideoPlayerPopupPage : BasePopupPage
{
    private readonly string _VideoURL;

    public VideoPlayerPopupPage(string videoURL)
    {
        InitializeComponent();
        _VideoURL = videoURL;
        Player.Source = _VideoURL;
        BindingContext = this;
    }

    #region Commands

    public ICommand CloseCommand => new Command(async () =>
    {
        Cleanup_MediaElement();
        await ClosePopup();
    });

    /// <summary>
    /// Any aspect other than AspectFit, including AspectFill, is switched to AspectFit.
    /// </summary>
    public ICommand ExpandCommand => new Command(() =>
    {
        if (Player.Aspect == Aspect.AspectFit) Player.Aspect = Aspect.AspectFill;
        else Player.Aspect = Aspect.AspectFit;
    });

    public ICommand ExternalCommand => new Command(async () =>
    {
        try
        {
            Cleanup_MediaElement();
            await ClosePopup();
            // Runs only after the popup has been popped, with the stored URL wrapped as a
            // read-only file.
            await Launcher.OpenAsync(new OpenFileRequest()
            {
                File = new ReadOnlyFile(_VideoURL)
            });
        }
        catch (Exception ex)
        {
            // Failures in cleanup, popping or launching are reported here and not rethrown.
            SentrySdk.CaptureException(ex);
        }
    });

    #endregion

    #region Private Methods
    private void Cleanup_MediaElement()
    {
        if (Player != null)
        {
            Player?.Handler?.DisconnectHandler();
        }
    }

    private async Task ClosePopup()
    {
        // Pops only when the popup stack has an entry, so it does nothing when the stack is empty.
        if (MopupService.Instance.PopupStack.Any()) await MopupService.Instance.PopAsync();
    }
    #endregion
}
