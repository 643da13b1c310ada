/*
 * Builds the comment popup view and binds its XAML to the supplied view model.
 */
using SchoolApp.Base.Popups;

namespace SchoolApp.Pages.UserTasks.Popups;

public partial class CommentPopupPage : BasePopupPage
{
    public CommentPopupPage(CommentViewModel viewModel)
    {
        InitializeComponent();

        // Set after InitializeComponent, so the XAML-created controls inherit this context.
        this.BindingContext = viewModel;
    }
}
