using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;
using SchoolApp.Base.Controls;
using SchoolApp.Base.Extensions;
using SchoolApp.Class;
using SchoolApp.Pages.Base;
using SchoolApp.Pages.Menu;
using SchoolApp.Utilities;
using SchoolApp.ViewModels;
using SchoolApp.ViewModels.Pupils;
using SchoolApp.ViewModels.Settings;
using static SchoolApp.Class.Constants.Enums;

namespace SchoolApp.Pages.Pupils;

[XamlFilePath("Pages\\Pupils\\ClassWallView.xaml")]
public partial class ClassWallView : SchoolApp.Base.Page.BaseHeaderView
{
}
