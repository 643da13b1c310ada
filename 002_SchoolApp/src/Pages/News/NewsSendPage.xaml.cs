/*
 * Loads the news-sending page from its XAML, then sizes the user panel, the topic and notes
 * editors with their labels, and the send button relative to the screen width, so spacing scales
 * with the device.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SchoolApp.Base.Page;

namespace SchoolApp.Pages.News
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsSendPage : BasePage
    {
        #region CONSTRUCTORS

        public NewsSendPage()
        {
            InitializeComponent();

            // This call must follow InitializeComponent, which creates the named elements that
            // this method sets.
            SetSizeElements();
        }

        #endregion

        #region METHODS

        private void SetSizeElements()
        {
            // This is integer division: a screen 360 wide gives 24, so the quarter spacing is 6,
            // the notes height is 192 and the button height is 48.
            int commonMargin = App.ScreenWidth / 15;

            UserStackPanel.Margin = new Thickness(commonMargin, commonMargin / 4, commonMargin, commonMargin / 4);

            editorTopic.Margin = new Thickness(commonMargin, commonMargin / 4, commonMargin, commonMargin / 4);
            editorTopic.Padding = new Thickness(commonMargin / 4);
            labelTopic.Margin = new Thickness(commonMargin, 0.0, commonMargin, 0.0);

            editorNotes.Margin = new Thickness(commonMargin, commonMargin / 4, commonMargin, commonMargin / 4);
            editorNotes.Padding = new Thickness(commonMargin / 4);
            editorNotes.HeightRequest = commonMargin * 8;
            labelNotes.Margin = new Thickness(commonMargin, 0.0, commonMargin, 0.0);

            SendButton.Margin = new Thickness(commonMargin, commonMargin / 2, commonMargin, commonMargin);
            SendButton.HeightRequest = commonMargin * 2;
        }

        #endregion
    }
}
