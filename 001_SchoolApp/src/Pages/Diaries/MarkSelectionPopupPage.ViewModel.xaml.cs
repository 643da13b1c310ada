/*
 * Shows a popup for picking a mark, a text mark type or a clear action, and hands the choice back
 * through caller-supplied callbacks. The page builds a MarkSelectionViewModel from the caller's
 * data. Each of the view model's commands first stamps the chosen item with the IDs of the
 * currently selected class characteristics, then invokes the matching callback, then closes the
 * top popup. Numeric choices are MarkSelectionItemModel instances for the values 1 to 12, split
 * across three column lists.
 */
using Microsoft.Maui.Controls;
using Mopups.Services;
using SchoolApp.Base.Popups;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Resx;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace SchoolApp.Pages.Diaries
{
    public partial class MarkSelectionPopupPage : BasePopupPage
    {
        public MarkSelectionPopupPage(Action<MarkSelectionItemModel> applyAction, Action<MarkTextItemModel> applyTextAction, List<MarkTypeValue> markTypeValues, List<MarkClassCharacteristic> classCharacteristics, string caption, string markColor)
        {
            InitializeComponent();

            // With background taps disabled, the popup closes through the view model's commands,
            // each of which pops it after reporting a choice.
            IsAnimationEnabled = false;
            CloseWhenBackgroundIsClicked = false;

            BindingContext = new MarkSelectionViewModel(applyAction, applyTextAction, markTypeValues, classCharacteristics, caption, markColor);
        }

        /// <summary>
        /// Builds a fresh white, large, centred label template showing the localized clear text on
        /// each access.
        /// </summary>
        private static DataTemplate ClearLabelTemplate => new DataTemplate(() => new Label
        {
            Text = ResourceStrings.MarkSelectionPopupPage_Clear,
            FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            TextColor = Microsoft.Maui.Graphics.Colors.White
        });
    }

    /// <summary>
    /// Holds the lists the popup binds to and turns a selection into a callback followed by closing
    /// the popup.
    /// </summary>
    public class MarkSelectionViewModel : PropertyChangedBase
    {
        private string _Caption;
        public string Caption { get { return _Caption; } set { SetField(ref _Caption, value); } }

        private Microsoft.Maui.Graphics.Color _MarkColor;
        public Microsoft.Maui.Graphics.Color MarkColor { get { return _MarkColor; } set { SetField(ref _MarkColor, value); } }

        private List<MarkSelectionItemModel> _LeftModels;
        public List<MarkSelectionItemModel> LeftModels { get { return _LeftModels; } set { SetField(ref _LeftModels, value); } }

        private List<MarkSelectionItemModel> _CenterModels;
        public List<MarkSelectionItemModel> CenterModels { get { return _CenterModels; } set { SetField(ref _CenterModels, value); } }

        private List<MarkSelectionItemModel> _RightModels;
        public List<MarkSelectionItemModel> RightModels { get { return _RightModels; } set { SetField(ref _RightModels, value); } }

        private List<MarkTextItemModel> _TextModels;
        public List<MarkTextItemModel> TextModels { get { return _TextModels; } set { SetField(ref _TextModels, value); } }

        private List<MarkClassCharacteristic> _ClassCharacteristics;
        public List<MarkClassCharacteristic> ClassCharacteristics { get { return _ClassCharacteristics; } set { SetField(ref _ClassCharacteristics, value); } }

        public MarkSelectionViewModel(Action<MarkSelectionItemModel> applyAction, Action<MarkTextItemModel> applyTextAction, List<MarkTypeValue> items, List<MarkClassCharacteristic> classCharacteristics, string caption, string markColor)
        {
            ApplyAction = applyAction;
            ApplyTextAction = applyTextAction;

            Caption = caption;
            // The colour string is parsed as a hex ARGB or RGB value by MAUI.
            MarkColor = Microsoft.Maui.Graphics.Color.FromArgb(markColor);

            ClassCharacteristics = classCharacteristics ?? new List<MarkClassCharacteristic>();

            // The three columns read row by row as 12 11 10, 9 8 7, 6 5 4, 3 2 1, so marks descend
            // left to right and top to bottom.
            LeftModels = new List<MarkSelectionItemModel>() { new MarkSelectionItemModel(12), new MarkSelectionItemModel(9), new MarkSelectionItemModel(6), new MarkSelectionItemModel(3) };
            CenterModels = new List<MarkSelectionItemModel>() { new MarkSelectionItemModel(11), new MarkSelectionItemModel(8), new MarkSelectionItemModel(5), new MarkSelectionItemModel(2) };
            RightModels = new List<MarkSelectionItemModel>() { new MarkSelectionItemModel(10), new MarkSelectionItemModel(7), new MarkSelectionItemModel(4), new MarkSelectionItemModel(1) };
            // Each mark type becomes a text option keyed by its ID; a null list yields no text
            // options.
            TextModels = items?.Select(x => new MarkTextItemModel(x.ID, x.Name)).ToList() ?? new List<MarkTextItemModel>();
        }

        public ICommand SelectItemCommand => new Command<MarkSelectionItemModel>(OnSelectItem);
        public ICommand SelectTextItemCommand => new Command<MarkTextItemModel>(OnSelectTextItem);
        public ICommand ClearItemCommand => new Command(OnClearItem);

        public Action<MarkSelectionItemModel> ApplyAction { get; private set; }
        public Action<MarkTextItemModel> ApplyTextAction { get; private set; }

        async void OnSelectItem(MarkSelectionItemModel item)
        {
            // The characteristic selection is read at tap time, so toggles made before choosing
            // are included; no selection gives an empty list, never null. The item is mutated in
            // place, so it keeps these IDs after the popup closes.
            item.ClassCharacteristicIDs = ClassCharacteristics?.Where(x => x.IsSelected)?.Select(x => x.ID)?.ToList() ?? new List<int>();

            if (ApplyAction != null)
                ApplyAction(item);

            // Popping only when the stack is non-empty avoids calling PopAsync with no popup open.
            if (MopupService.Instance.PopupStack.Any())
                await MopupService.Instance.PopAsync();
        }

        async void OnSelectTextItem(MarkTextItemModel item)
        {
            item.ClassCharacteristicIDs = ClassCharacteristics?.Where(x => x.IsSelected)?.Select(x => x.ID)?.ToList() ?? new List<int>();

            if (ApplyTextAction != null)
                ApplyTextAction(item);

            if (MopupService.Instance.PopupStack.Any())
                await MopupService.Instance.PopAsync();
        }

        async void OnClearItem()
        {
            // A null item is how the caller learns the mark was cleared; no characteristic IDs are
            // sent in this case.
            if (ApplyAction != null)
                ApplyAction(null);

            if (MopupService.Instance.PopupStack.Any())
                await MopupService.Instance.PopAsync();
        }
    }

    public class MarkSelectionItemModel : PropertyChangedBase
    {
        /// <summary>
        /// The value is fixed here from the column lists; characteristic IDs are filled in later on
        /// selection.
        /// </summary>
        public MarkSelectionItemModel(int markValue)
        {
            MarkValue = markValue;
        }

        private int _MarkValue;
        public int MarkValue { get { return _MarkValue; } set { SetField(ref _MarkValue, value); } }

        /// <summary>
        /// Stays null until the item is selected, then holds the IDs of the characteristics
        /// selected at that moment.
        /// </summary>
        public List<int> ClassCharacteristicIDs { get; set; }
    }
}
