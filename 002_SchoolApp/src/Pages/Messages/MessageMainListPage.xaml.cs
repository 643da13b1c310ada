/*
 * Sizes the main message list page header from screen width, the same way as the message list
 * page.
 */
namespace SchoolApp.Pages.Messages
{
    using SchoolApp.Base.Page;

    public partial class MessageMainListPage : BasePage
    {
        public MessageMainListPage()
        {
            InitializeComponent();

            // A screen width of 400 gives a unit of 10: header height 40, margin 10.
            var unit = App.ScreenWidth / 40;
            GridHeader.HeightRequest = unit * 4;
            HeaderLabel.Margin = new Thickness(unit);
        }
    }
}
