/*
 * Popup page whose XAML-built view binds to the given VideoEditorViewModel, which it also keeps in
 * a field.
 */
using Rg.Plugins.Popup.Extensions;
using SchoolApp.ViewModels.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SchoolApp.Base.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VideoEditorPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        private VideoEditorViewModel _Model;
        
        public VideoEditorPopupPage (VideoEditorViewModel model)
        {
            InitializeComponent ();

            // Set after InitializeComponent, so the context flows to the elements the XAML just
            // created.
            BindingContext = _Model = model;
        }
    }
}
