/*
 * Code-behind page deriving from BasePage, whose constructor only loads its XAML-defined layout.
 */
using SchoolApp.Base.Page;

namespace SchoolApp.Pages.News;

public partial class NewsSendPage : BasePage
{
    #region ----Constructors----
    public NewsSendPage()
    {
        InitializeComponent();
    }
    #endregion
}
