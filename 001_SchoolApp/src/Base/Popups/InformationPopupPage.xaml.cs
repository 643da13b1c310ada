/*
 * Popup page that loads its XAML markup, then binds the given InformationViewModel as its data.
 */
namespace SchoolApp.Base.Popups {
    public partial class InformationPopupPage : BasePopupPage {
        public InformationPopupPage(InformationViewModel model) {
            InitializeComponent();
            BindingContext = model;
        }
    }
}
