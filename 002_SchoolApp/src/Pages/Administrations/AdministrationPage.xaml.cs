
/*
 * Sizes eight XAML box views so each has the same margin, width and height, all in proportion to
 * the app's screen width.
 */
namespace SchoolApp.Pages.Administrations
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdministrationPage
    {
        public AdministrationPage()
        {
            // This must run first, because it creates the boxView fields from the XAML; setting
            // them before it would dereference null fields.
            InitializeComponent();
            // For a screen width of 1560 this gives a uniform margin of 60, a width of 78 and a
            // height of 13, so each box is a short bar six times wider than it is tall.
            boxView1.Margin = new Thickness(App.ScreenWidth / 26);
            boxView1.WidthRequest = App.ScreenWidth / 20;
            boxView1.HeightRequest = App.ScreenWidth / 120;
            boxView2.Margin = new Thickness(App.ScreenWidth / 26);
            boxView2.WidthRequest = App.ScreenWidth / 20;
            boxView2.HeightRequest = App.ScreenWidth / 120;
            boxView3.Margin = new Thickness(App.ScreenWidth / 26);
            boxView3.WidthRequest = App.ScreenWidth / 20;
            boxView3.HeightRequest = App.ScreenWidth / 120;
            boxView4.Margin = new Thickness(App.ScreenWidth / 26);
            boxView4.WidthRequest = App.ScreenWidth / 20;
            boxView4.HeightRequest = App.ScreenWidth / 120;
            boxView5.Margin = new Thickness(App.ScreenWidth / 26);
            boxView5.WidthRequest = App.ScreenWidth / 20;
            boxView5.HeightRequest = App.ScreenWidth / 120;
            boxView6.Margin = new Thickness(App.ScreenWidth / 26);
            boxView6.WidthRequest = App.ScreenWidth / 20;
            boxView6.HeightRequest = App.ScreenWidth / 120;
            boxView7.Margin = new Thickness(App.ScreenWidth / 26);
            boxView7.WidthRequest = App.ScreenWidth / 20;
            boxView7.HeightRequest = App.ScreenWidth / 120;
            // Every box repeats the same three ratios, so changing one box's look means editing
            // each block.
            boxView8.Margin = new Thickness(App.ScreenWidth / 26);
            boxView8.WidthRequest = App.ScreenWidth / 20;
            boxView8.HeightRequest = App.ScreenWidth / 120;
        }
    }
}
