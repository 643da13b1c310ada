/*
 * Code-behind that builds the page from its compiled XAML and binds it to the FileEditorViewModel
 * passed by the caller.
 */
using Rg.Plugins.Popup.Animations;
using SchoolApp.Resx;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SchoolApp.Base.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FileEditorPopupPage
    {
        public FileEditorPopupPage(FileEditorViewModel model)
        {
            InitializeComponent();

            // XAML bindings without an explicit source resolve against this model.
            BindingContext = model;
        }
    }
}
