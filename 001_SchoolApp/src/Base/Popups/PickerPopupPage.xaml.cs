using SchoolApp.Models.PickerModels;

namespace SchoolApp.Base.Popups;

/// <summary>
/// Bottom drawer listing the items of a single-list filter picker; the model closes it through
/// Close() once an item is picked.
/// </summary>
public partial class PickerPopupPage : DrawerPopupPage
{
    public PickerPopupPage(ItemFilterPickerModel model)
    {
        InitializeComponent();
        BindingContext = model;
    }
}
