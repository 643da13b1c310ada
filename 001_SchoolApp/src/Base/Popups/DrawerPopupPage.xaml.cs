using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Mopups.Pages;
using Sentry;
using SchoolApp.Base.Controls.Buttons;
using Syncfusion.Maui.NavigationDrawer;
using System.Linq;
using System.Threading.Tasks;


namespace SchoolApp.Base.Popups;

/// <summary>
/// Popup page that slides up from the bottom as a navigation drawer.
/// </summary>
public partial class DrawerPopupPage : PopupPage
{
    /// <summary>
    /// Initializes the drawer popup page with a transparent background and a bottom drawer.
    /// The drawer starts at half the screen height and automatically adjusts when content is resized.
    /// The popup is closed once the drawer closes, e.g. through the close button.
    /// </summary>
    public DrawerPopupPage()
    {
        InitializeComponent();
        NavigationDrawer.DrawerSettings.DrawerHeight = (App.ScreenHeight / 2);
        ContentContainer.SizeChanged += ContentContainer_SizeChanged;
        // Every way the drawer closes, whether close button, Close() or a swipe down, ends here,
        // so the page never stays open behind a closed drawer.
        NavigationDrawer.DrawerClosed += async (sender, e) => await ClosePopup();
        CloseButton.ButtonClicked = () => NavigationDrawer.ToggleDrawer();
    }

    /// <summary>
    /// Adjusts the drawer height dynamically to match the content container height.
    /// Called automatically when the inner content size changes to ensure the drawer fits properly.
    /// </summary>
    /// <param name="sender">The ContentContainer that triggered the resize</param>
    /// <param name="e">Event arguments for the size change</param>
    private void ContentContainer_SizeChanged(object sender, System.EventArgs e)
    {
        // Height is -1 or 0 before the first layout; skipping it keeps the half-screen starting
        // height rather than collapsing the drawer.
        if (ContentContainer.Height > 0)
        {
            // The whole drawer is drawn as header view, so header and drawer height must both
            // follow the content; setting only one would clip the content or leave a gap.
            NavigationDrawer.DrawerSettings.DrawerHeaderHeight = (float)ContentContainer.Height;
            NavigationDrawer.DrawerSettings.DrawerHeight = (float)ContentContainer.Height;
        }
    }

    /// <summary>
    /// Called when the popup page is about to appear on screen.
    /// Automatically opens the navigation drawer to show its content.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();
        // The drawer starts closed, so this toggle opens it; calling it again while open would
        // close it and the popup.
        NavigationDrawer.ToggleDrawer();
    }

    /// <summary>
    /// Closes the drawer popup programmatically.
    /// Errors are reported to Sentry instead of being thrown.
    /// </summary>
    public void Close()
    {
        try
        {
            NavigationDrawer.ToggleDrawer();
        }
        catch (System.Exception ex)
        {
            SentrySdk.CaptureException(ex);
        }
    }

    /// <summary>
    /// Asynchronously closes the popup page if there are any popups in the current stack.
    /// This ensures we don't try to pop when no popups are active.
    /// </summary>
    private async Task ClosePopup()
    {
        // PopAsync removes the top of the global popup stack, not necessarily this page; the check
        // avoids popping when the stack is already empty, as after a second DrawerClosed.
        if (Mopups.Services.MopupService.Instance.PopupStack.Any())
        {
            await Mopups.Services.MopupService.Instance.PopAsync(true);
        }
    }

    /// <summary>
    /// Gets or sets the inner content view that is displayed inside the drawer.
    /// This allows for dynamically changing the content of the drawer.
    /// </summary>
    public View InnerContent
    {
        get => ContentContainer.Content;
        set => ContentContainer.Content = value;
    }
}
