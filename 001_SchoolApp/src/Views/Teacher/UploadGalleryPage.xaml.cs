/*
 * Loads the page's XAML layout, then binds it to the view model passed to the constructor.
 */
using SchoolApp.ViewModels.Teacher;

namespace SchoolApp.Views.Teacher;

public partial class UploadGalleryPage : ContentPage
{
    public UploadGalleryPage(UploadGalleryViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
