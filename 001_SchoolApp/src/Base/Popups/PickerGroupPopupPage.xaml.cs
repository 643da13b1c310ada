using SchoolApp.Models.PickerModels;

namespace SchoolApp.Base.Popups;

/// <summary>
/// Bottom drawer of the two-level filter picker: the group chooser above the chosen group's items;
/// the model closes it through Close() once an item is picked.
/// </summary>
public partial class PickerGroupPopupPage : DrawerPopupPage
{
    public PickerGroupPopupPage(GroupFilterPickerModel model)
    {
        InitializeComponent();
        BindingContext = model;
    }
}
