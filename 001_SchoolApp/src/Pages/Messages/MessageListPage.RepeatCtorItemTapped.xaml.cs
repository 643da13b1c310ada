/*
 * Forwards each tapped list item to the view model's selection command, doing nothing when the
 * binding context isn't a MessageListViewModel.
 */
using SchoolApp.Base.Page;
using SchoolApp.Pages.Messages.ViewModels;
using Syncfusion.Maui.ListView;
namespace SchoolApp.Pages.Messages;

public partial class MessageListPage : BasePage
{
    public MessageListPage()
    {
        InitializeComponent();
    }

    void OnItemTapped(object sender, Syncfusion.Maui.ListView.ItemTappedEventArgs e)
    {
        // A null binding context fails this check too, so taps are ignored.
        if (BindingContext is MessageListViewModel viewModel)
        {
            viewModel.OnItemSelectedCommand.Execute(e.DataItem);
        }
    }
}
