/*
 * A popup view model that turns mark type values into selectable items and reports the user's
 * choice through a callback supplied by the caller. Selecting an item first records the IDs of the
 * class characteristics currently marked selected, then invokes the callback with that item.
 * Clearing invokes the callback with null. Both actions then close the top popup if the Mopups
 * stack has one.
 */
using System.Windows.Input;
using CommunityToolkit.Maui;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;

namespace SchoolApp.Pages.Diaries;

public class MarkTextViewModel : PropertyChangedBase
{
    #region Private Variables
    private string _Caption;
    private Color _MarkColor;
    private List<MarkTextItemModel> _Models;
    private List<MarkClassCharacteristic> _ClassCharacteristics;
    #endregion

    public Action<MarkTextItemModel> ApplyAction { get; private set; }
    public int ViewRowsNumber { get; set; }

    #region Constructors
    public MarkTextViewModel(Action<MarkTextItemModel> applyAction, List<MarkTypeValue> items, List<MarkClassCharacteristic> classCharacteristics, string caption, string markColor, int viewRowsNumber)
    {
        this.ApplyAction = applyAction;
        this.Caption = caption;
        // Color.FromArgb parses a hex colour string, so markColor must be in that form.
        this.MarkColor = Color.FromArgb(markColor);
        this.ClassCharacteristics = classCharacteristics;
        // A null items list gives an empty Models list rather than null; only each value's ID and
        // Name are kept.
        this.Models = items?.Select(x => new MarkTextItemModel(x.ID, x.Name))?.ToList() ?? new();

        // Zero is replaced by 1, while negative values pass through unchanged.
        if (viewRowsNumber == 0)
            this.ViewRowsNumber = 1;
        else this.ViewRowsNumber = viewRowsNumber;
    }

    #endregion

    #region Public Properties
    public string Caption
    {
        get => _Caption;
        set => SetField(ref _Caption, value);
    }

    public Color MarkColor
    {
        get => _MarkColor;
        set => SetField(ref _MarkColor, value);
    }

    public List<MarkTextItemModel> Models
    {
        get => _Models;
        set => SetField(ref _Models, value);
    }

    public List<MarkClassCharacteristic> ClassCharacteristics
    {
        get => _ClassCharacteristics;
        set => SetField(ref _ClassCharacteristics, value);
    }

    /// <summary>
    /// Each read of these properties builds a new Command instance.
    /// </summary>
    public ICommand SelectItemCommand => new Command<MarkTextItemModel>(OnSelectItem);
    public ICommand ClearItemCommand => new Command(OnClearItem);
    #endregion

    #region Private Methods
    private async void OnSelectItem(MarkTextItemModel item)
    {
        // The selected IDs are captured at the moment of choice; a null ClassCharacteristics list
        // yields an empty list.
        item.ClassCharacteristicIDs = ClassCharacteristics?.Where(x => x.IsSelected)?.Select(x => x.ID)?.ToList() ?? new();

        if (ApplyAction != null)
            this.ApplyAction.Invoke(item);

        // Popping only when the stack is non-empty avoids popping with no popup open.
        if (Mopups.Services.MopupService.Instance.PopupStack.Any())
            await Mopups.Services.MopupService.Instance.PopAsync();
    }

    private async void OnClearItem()
    {
        // The callback receives null here, unlike the populated item from OnSelectItem.
        if (ApplyAction != null)
            this.ApplyAction.Invoke(null);

        if (Mopups.Services.MopupService.Instance.PopupStack.Any())
            await Mopups.Services.MopupService.Instance.PopAsync();
    }
    #endregion
}

/// <summary>
/// ClassCharacteristicIDs stays null until OnSelectItem fills it.
/// </summary>
public class MarkTextItemModel : PropertyChangedBase
{
    #region Private Variables
    private int _MarkTypeValueID;
    private string _MarkTypeValueName;
    private double _Width;
    #endregion

    #region Constructors
    public MarkTextItemModel(int markTypeValueID, string markTypeValueName)
    {
        this.MarkTypeValueID = markTypeValueID;
        this.MarkTypeValueName = markTypeValueName;
        // Width is fixed at construction, e.g. a screen width of 400 gives 320, and is not
        // recomputed afterwards.
        this.Width = App.ScreenWidth - 80;
    }
    #endregion

    #region Public Properties
    public List<int> ClassCharacteristicIDs { get; set; }
    public int MarkTypeValueID { get => _MarkTypeValueID; set => SetField(ref _MarkTypeValueID, value); }
    public string MarkTypeValueName { get => _MarkTypeValueName; set => SetField(ref _MarkTypeValueName, value); }
    public double Width { get => _Width; set => SetField(ref _Width, value); }
    #endregion
}
