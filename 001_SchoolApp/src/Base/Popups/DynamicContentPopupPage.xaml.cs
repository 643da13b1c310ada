/*
 * Shows a caller-supplied view in a scroll area under a header, with a button that runs the
 * caller's action and then closes the top popup, sized from the app's screen dimensions.
 */
using Mopups.Pages;
using Mopups.Services;
using properties = SchoolApp.Resx.ResourceStrings;
using Syncfusion.Maui.Buttons;
using SchoolApp.Base.Controls;
using Colors = Microsoft.Maui.Graphics.Colors;

namespace SchoolApp.Base.Popups;

public partial class DynamicContentPopupPage : BasePopupPage
{
    public DynamicContentPopupPage(string headerLabelText, string completeLabelText, View content,
        Action completeAction)
    {
        InitializeComponent();

        // Margin is a twentieth of the screen width on each side, so a 400-wide screen gives 20
        // padding and a 360 width.
        var padding = App.ScreenWidth / 20;
        MainLayout.Margin = padding; // Set container margins
        MainLayout.WidthRequest = App.ScreenWidth - (padding * 2); // Calculate width

        headerLabel.Text = headerLabelText;

        // Caps the content area at 65% of screen height so long content scrolls.
        scrollView.HeightRequest = App.ScreenHeight * 0.65;
        scrollView.Content = content;

        completeButton.Command = new Command(async () =>
        {
            // The action runs before the pop, and the pop only happens if the popup stack is not
            // empty.
            completeAction.Invoke();
            if (MopupService.Instance.PopupStack.Any())
            {
                await MopupService.Instance.PopAsync();
            }
        });

        completeButton.Text = completeLabelText;
    }
}
