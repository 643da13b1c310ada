/*
 * Code-behind for a XAML page that derives from BasePage and adds no logic beyond building its UI.
 */
namespace SchoolApp.Base.Page.Editors;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class FileEditorPage : BasePage
{ 
    public FileEditorPage()
    {
        // Builds the controls declared in the matching XAML; without this call the page shows
        // nothing.
        InitializeComponent();
    }
}
