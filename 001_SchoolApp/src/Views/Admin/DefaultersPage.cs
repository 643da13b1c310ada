/*
 * Displays a page bound to the injected defaulters view model and reloads its classes each time
 * the page appears.
 */
namespace SchoolApp.Views.Admin;

public partial class DefaultersPage : Microsoft.Maui.Controls.ContentPage {
  private readonly SchoolApp.ViewModels.Admin.DefaultersViewModel _vm;

  public DefaultersPage(SchoolApp.ViewModels.Admin.DefaultersViewModel vm) {
    this.InitializeComponent();
    this._vm = vm;
    base.BindingContext = vm;
  }

  protected override async void OnAppearing() {
    base.OnAppearing();
    // Runs on every appearance, not once, so classes refresh when returning to the page.
    await this._vm.LoadClassesCommand.ExecuteAsync(null);
  }
}
