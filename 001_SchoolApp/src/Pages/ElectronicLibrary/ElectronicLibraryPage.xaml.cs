using SchoolApp.Base.Page;

namespace SchoolApp.Pages.ElectronicLibrary;

/// <summary>
/// Plain list page of its view model: the rows' main texts and the commands as buttons.
/// </summary>
public partial class ElectronicLibraryPage : BasePage
{
    public ElectronicLibraryPage()
    {
        InitializeComponent();
    }
}
