/*
 * Wires the home page's list view to an animated selection controller and sizes it from the base
 * content height, then on each appearance gives the view model a callback that clears the list's
 * selected items.
 */
using SchoolApp.Base.Controls.ListView;
using SchoolApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SchoolApp.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage
    {
        public HomePage()
        {
            InitializeComponent();

            listView.SelectionController = new AnimationSelectionController(listView);

            // Keeps the list 10 units shorter than the content area, so a content height of 500
            // requests 490.
            BaseContentHeightChanged = height => listView.HeightRequest = height - 10;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as HomeViewModel).ClearSelection = () => listView.SelectedItems.Clear();
        }
    }
}
