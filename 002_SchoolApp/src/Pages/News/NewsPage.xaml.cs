/*
 * Sizes the news page's title, status label and image carousel in proportion to the screen width
 * after the XAML loads.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SchoolApp.Pages.News
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsPage : Base.Page.BasePage
    {
        public NewsPage()
        {
            // Must run first, because the named elements set below exist only afterwards.
            InitializeComponent();

            // For example, a width of 360 gives 24, so the title margin is 12 and the carousel is
            // 192 high.
            var spacing = App.ScreenWidth / 15;

            LabelTitle.Margin = 
                new Thickness(0, spacing / 2, 0, spacing / 2);
            LabelStatus.Margin = 
                new Thickness(0, spacing / 4, 0, spacing / 4);
            CorouselImage.HeightRequest = 
                spacing * 8;
            CorouselFrame.Margin = 
                new Thickness(spacing / 4, 0, spacing / 4, spacing / 2);
        }
    }
}
