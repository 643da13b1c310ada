/*
 * Shows the class wall as a web page: on appearing it handles the view model's class selection by
 * loading the wall URL for that class ID.
 */
using SchoolApp.Base.Page;
using SchoolApp.ViewModels.Pupils;

namespace SchoolApp.Pages.Pupils;

[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClassWallWebPage : BaseWebPage
{
    ClassWallWebViewModel _ViewModel;
    public ClassWallWebPage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// A BindingContext of any other type throws here.
    /// </summary>
    protected override void OnAppearing()
    {
        (BindingContext as ClassWallWebViewModel)!.ClassIDSelected = OnClassIDSelected;
        base.OnAppearing();
    }

    private void OnClassIDSelected(int classID)
    {
        // For example, classID 7 gives ClassWall?ClassID=7&isApp=1.
        SetUrl($"ClassWall?ClassID={classID}&isApp=1");
    }
}
