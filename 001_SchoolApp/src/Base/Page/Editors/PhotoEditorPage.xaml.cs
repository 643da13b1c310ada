/*
 * Code-behind for a page that, when a list item is tapped, opens an image viewer popup over the
 * view model's images, starting at the tapped one.
 */
using System.Linq;
using SchoolApp.Base.Popups;
using SchoolApp.ViewModels.Page.Editors;
using Syncfusion.Maui.ListView;

namespace SchoolApp.Base.Page.Editors;

public partial class PhotoEditorPage : BasePage
{
    public PhotoEditorPage()
    {
        InitializeComponent();
    }

    private async void ListView_ItemTapped(object sender, Syncfusion.Maui.ListView.ItemTappedEventArgs e)
    {
        if (BindingContext is PhotoEditorViewModel viewModel)
        {
            var image = e.DataItem as Shared.Helpers.FileStorageModel;
            // The popup opens only when the view model holds at least one image.
            if (viewModel.Images.Any())
            {
                // The viewer receives a new list built from the images, plus the tapped item's
                // position in the original collection.
                await PopupPageNavigation.NavigateAsync(new ImageViewerPopupPage(new ImageViewerViewModel(viewModel.Images.ToList(), viewModel.Images.IndexOf(image))));
            }
        }
    }
}
