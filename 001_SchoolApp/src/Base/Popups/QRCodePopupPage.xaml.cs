/*
 * Displays a popup whose bindings come from a view model holding a code string; its cancel command
 * closes the topmost popup, but only when one is open.
 */
using Acr.UserDialogs;
using Mopups.Pages;
using Mopups.Services;
using SchoolApp.Base.ViewModels;
using SchoolApp.Resx;
using System.Windows.Input;

namespace SchoolApp.Base.Popups;

public partial class QRCodePopupPage : BasePopupPage
{
    public QRCodePopupPage(QRCodeViewModel model) : base()
    {
        InitializeComponent();
        BindingContext = model;
    }
}
public class QRCodeViewModel : PropertyChangedBase
{
    #region Private Variables
    private string _Code;
    #endregion

    #region Constructor
    public QRCodeViewModel(String code)
    {
        this.Code = code;
    }
    #endregion

    #region Command
    /// <summary>
    /// Each read of this property builds a new Command wrapping OnCancel.
    /// </summary>
    public ICommand CancelCommand => new Command(OnCancel);
    #endregion

    #region General Methods
    async void OnCancel()
    {
        // Pops only when the popup stack has entries, so PopAsync is never called on an empty
        // stack.
        if (MopupService.Instance.PopupStack.Any())
            await MopupService.Instance.PopAsync();
    }
    #endregion

    #region Getter Setter
    public string Code
    {
        get { return _Code; }
        set { SetField(ref _Code, value); }
    }
    #endregion
}
