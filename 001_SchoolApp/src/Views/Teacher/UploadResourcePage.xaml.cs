/*
 * Page that binds to an injected upload view model and loads its class list the first time it
 * appears, showing any load error in an alert.
 */
using SchoolApp.ViewModels.Teacher;

namespace SchoolApp.Views.Teacher;

public partial class UploadResourcePage : ContentPage
{
    private readonly UploadResourceViewModel _vm;

    public UploadResourcePage(UploadResourceViewModel vm)
    {
        InitializeComponent();
        _vm = vm;
        BindingContext = vm;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        try
        {
            // Reappearing after classes are loaded skips the reload.
            if (_vm.Classes.Count == 0)
                await _vm.LoadClassesCommand.ExecuteAsync(null);
        }
        catch (Exception ex)
        {
            // A failing alert is ignored so nothing escapes the async void handler.
            try { await DisplayAlert("Upload Resource", ex.Message, "OK"); } catch { }
        }
    }
}
