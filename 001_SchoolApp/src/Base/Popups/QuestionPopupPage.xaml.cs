
/*
 * A popup page whose XAML bindings read from the QuestionViewModel passed to its constructor.
 */
namespace SchoolApp.Base.Popups
{
    public partial class QuestionPopupPage : BasePopupPage
    {
        QuestionViewModel _Model;
        public QuestionPopupPage(QuestionViewModel model)
        {
            InitializeComponent();
            // The model is kept in _Model and also becomes the XAML's binding source.
            BindingContext = _Model = model;
        }
    }
}
