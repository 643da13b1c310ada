/*
 * Sizes the message list page header from screen width and, on a filter change, has the bound view
 * model select a message group.
 */
namespace SchoolApp.Pages.Messages
{
    using SchoolApp.Base.Page;
    using SchoolApp.ViewModels.Messages;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageListPage : BasePage
    {
        public MessageListPage()
        {
            InitializeComponent();

            // A screen width of 400 gives a unit of 10: header height 40 and label margin 10 on
            // each side.
            var unit = App.ScreenWidth / 40;
            GridHeader.HeightRequest = unit * 4;
            HeaderLabel.Margin = new Thickness(unit);
        }

        protected override async void OnChangeFilter()
        {
            await (BindingContext as MessageListViewModel)
                ?.SelectMessageGroup();
        }
    }
}
