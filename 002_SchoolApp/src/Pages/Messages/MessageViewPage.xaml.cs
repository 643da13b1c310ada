
/*
 * Spaces the title and status labels of a message page in proportion to the screen width.
 */
namespace SchoolApp.Pages.Messages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageViewPage : SchoolApp.Base.Page.BasePage
    {
        public MessageViewPage()
        {
            InitializeComponent();

            // A 1080-wide screen gives 72, so the title gets 36 above and below, and the status
            // gets 36 above and 18 below.
            var margin = App.ScreenWidth / 15;

            LabelTitle.Margin = new Thickness(0, margin / 2, 0, margin / 2);
            LabelStatus.Margin = new Thickness(0, margin / 2, 0, margin / 4);
        }
    }
}
