/*
 * A popup page that loads its XAML layout and binds it to the view model passed in.
 */
namespace SchoolApp.Base.Popups
{
    public partial class MenuStatisticsPopupPage : BasePopupPage
    {
        #region Initialize

        public MenuStatisticsPopupPage(MenuStatisticsViewModel model)
        {
            InitializeComponent();

            // Bindings declared in the XAML read their values from this model.
            BindingContext = model;
        }

        #endregion
    }
}
