/*
 * Binds a popup to the given view model and lets that model close it.
 */
using Mopups.Services;
using SchoolApp.Base.Popups;

namespace SchoolApp.ViewModels.Pupils.Popups;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MessagePublishPopupPage : BasePopupPage
{
    public MessagePublishPopupPage(MessagePublishViewModel model)
    {
        InitializeComponent();
        BindingContext = model;

        // Closing pops whichever popup is topmost, with animation, not specifically this page.
        model.CloseAction = async () => await MopupService.Instance.PopAsync(true);
    }
}
