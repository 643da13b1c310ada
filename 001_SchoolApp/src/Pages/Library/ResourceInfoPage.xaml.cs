/*
 * Page type derived from BasePage whose constructor only loads its XAML-declared layout.
 */
using SchoolApp.Base.Page;

namespace SchoolApp.Pages.Library;

public partial class ResourceInfoPage : BasePage
{
    public ResourceInfoPage()
    {
        // Builds the controls from the paired XAML markup.
        InitializeComponent();
    }
}
