using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;
using SchoolApp.Base.Controls;
using SchoolApp.Pages.Menu;
using SchoolApp.ViewModels;
using SchoolApp.ViewModels.Pupils;

namespace SchoolApp.Pages.Pupils;

[XamlFilePath("Pages\\Pupils\\ClassWallView.xaml")]
public partial class ClassWallView : SchoolApp.Base.Page.BaseHeaderView
{
}
