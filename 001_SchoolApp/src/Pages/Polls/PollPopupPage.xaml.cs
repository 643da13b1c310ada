/*
 * Popup page bound to a poll view model that sizes each custom image as a square, 1.8 times one
 * fortieth of the screen width, whenever its measure is invalidated.
 */
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Maui.Extensions;
using SchoolApp.Base.Controls;
using SchoolApp.Base.Popups;

namespace SchoolApp.Pages.Polls;

public partial class PollPopupPage : BasePopupPage
{
    private double size;

    public PollPopupPage(PollPopupViewModel viewModel)
    {
        InitializeComponent();
        // Computed once at construction; a screen width of 400 gives 10, so images become 18 by
        // 18.
        size = App.ScreenWidth / 40;
        BindingContext = viewModel;
    }

    private void CustomImage_MeasureInvalidated(object sender, EventArgs e)
    {
        (sender as CustomImage).WidthRequest = size * 1.8;
        (sender as CustomImage).HeightRequest = size * 1.8;
    }
}
