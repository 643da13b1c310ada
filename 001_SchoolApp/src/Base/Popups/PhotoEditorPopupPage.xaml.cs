/*
 * Shows a popup bound to a photo editor view model and, when an image in its list is tapped, opens
 * an image viewer popup over the same images, starting at the tapped one.
 */
using FFImageLoading.Forms;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Syncfusion.XForms.Buttons;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SchoolApp.Base.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoEditorPopupPage : PopupPage
    {
        private PhotoEditorViewModel _Model;
        public PhotoEditorPopupPage(PhotoEditorViewModel model)
        {
            InitializeComponent();

            // The model is kept in a field so the tap handler can read its images.
            BindingContext = _Model = model;
        }

        private void ListView_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            var item = e.ItemData as SchoolApp.Shared.Helpers.FileStorageModel;
            if (_Model.Images.Any())
            {
                // The viewer gets a snapshot of the images plus the tapped item's position.
                var popupPage = new ImageViewerPopupPage(new ImageViewerViewModel(_Model.Images.ToList(), _Model.Images.IndexOf(item)));
                Application.Current.MainPage.Navigation.PushPopupAsync(popupPage);
            }

        }
    }
}
