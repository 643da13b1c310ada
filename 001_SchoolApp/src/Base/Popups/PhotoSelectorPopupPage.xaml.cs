namespace SchoolApp.Base.Popups;

/// <summary>
/// Popup showing the current profile photo with buttons to pick a new one from the gallery or
/// take one with the camera.
/// </summary>
public partial class PhotoSelectorPopupPage : BasePopupPage
{
    public PhotoSelectorPopupPage(PhotoSelectorViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
