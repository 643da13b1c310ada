/*
 * Runs a popup for entering a numeric mark one digit at a time. The page binds a view model built
 * from the caller's callback, starting mark, class characteristics, caption and color string.
 * Digit and remove commands edit the mark as text, using "0" as the empty state. Completing parses
 * the text, collects the selected characteristic IDs, passes both to the callback and then closes
 * the top popup.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Mopups.Services;
using SchoolApp.Base.Popups;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Resx;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace SchoolApp.Pages.Diaries;

public partial class MarkNumberPopupPage : BasePopupPage
{
    public MarkNumberPopupPage(Action<MarkSelectionItemModel> applyAction, int mark, List<MarkClassCharacteristic> classCharacteristics, string caption, string markColor)
    {
        InitializeComponent();
        BindingContext = new MarkNumberViewModel(applyAction, mark, classCharacteristics, caption, markColor);
    }

    /// <summary>
    /// Builds a centered white label showing the localized OK text at the medium named font size.
    /// </summary>
    private static readonly DataTemplate OkLabelTemplate = new DataTemplate(() =>
    {
        return new Label
        {
            Text = ResourceStrings.OK,
            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            Margin = 0,
            TextColor = Colors.White
        };
    });
}

public class MarkNumberViewModel : PropertyChangedBase
{
    private string _Value;
    private string _Caption;
    private Color _MarkColor;
    private List<MarkClassCharacteristic> _ClassCharacteristics;

    public Action<MarkSelectionItemModel> ApplyAction { get; private set; }

    public MarkNumberViewModel(Action<MarkSelectionItemModel> applyAction, int mark, List<MarkClassCharacteristic> classCharacteristics, string caption, string markColor)
    {
        ApplyAction = applyAction;
        Caption = caption;
        // Color.FromArgb parses the caller's string, so the constructor depends on it being in a
        // format that method accepts.
        MarkColor = Color.FromArgb(markColor);
        Value = mark.ToString();
        ClassCharacteristics = classCharacteristics;
    }

    public string Value
    {
        get => _Value;
        set => SetField(ref _Value, value, "Value");
    }

    public string Caption
    {
        get => _Caption;
        set => SetField(ref _Caption, value, "Caption");
    }

    public Color MarkColor
    {
        get => _MarkColor;
        set => SetField(ref _MarkColor, value, "MarkColor");
    }

    public List<MarkClassCharacteristic> ClassCharacteristics
    {
        get => _ClassCharacteristics;
        set => SetField(ref _ClassCharacteristics, value, "ClassCharacteristics");
    }

    public ICommand NumberCommand => new Command<int>((value) =>
    {
        OnNumber(value);
    });

    public ICommand RemoveCommand => new Command(OnRemove);

    public ICommand CompleteCommand => new Command(OnCompleteAsync);

    /// <summary>
    /// A lone "0" is replaced instead of extended, so pressing 5 on "0" gives "5", while pressing 5
    /// on "12" gives "125".
    /// </summary>
    private void OnNumber(int number)
    {
        if (Value == "0")
            Value = "";

        Value += number.ToString();
    }

    /// <summary>
    /// Deleting the last digit of "7" leaves "", which is reset to "0" so the display is never
    /// blank.
    /// </summary>
    private void OnRemove()
    {
        if (Value.Length > 0)
            Value = Value.Remove(Value.Length - 1, 1);

        if (Value == "")
            Value = "0";
    }

    private async void OnCompleteAsync()
    {
        // int.TryParse fails when the digits exceed the int range, for example "99999999999"; the
        // callback is then skipped but the popup still closes.
        if (ApplyAction != null && int.TryParse(Value, out int result))
        {
            // A null characteristics list yields an empty ID list rather than null.
            var markSelection = new MarkSelectionItemModel(result)
            {
                ClassCharacteristicIDs = ClassCharacteristics?.Where(x => x.IsSelected).Select(x => x.ID).ToList() ?? new List<int>()
            };

            ApplyAction(markSelection);
        }

        if (MopupService.Instance.PopupStack.Any())
            await MopupService.Instance.PopAsync(true);
    }
}
