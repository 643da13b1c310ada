/*
 * Shows a class wall page whose bindings come from a ClassWallViewModel built from the given class
 * wall and its posts.
 */
using System.Collections.ObjectModel;
using Microsoft.Maui.Controls.Xaml;
using SchoolApp.Base.Page;

namespace SchoolApp.Pages.Pupils;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ClassWallView : BaseHeaderView
{
    public ClassWallView(ClassWall classrom, ObservableCollection<ClassWallPost> posts)
    {
        // The view model is assigned before InitializeComponent, so the page already has its
        // context when the XAML elements are created.
        BindingContext = new ClassWallViewModel(classrom, posts);
        InitializeComponent();
    }
}
