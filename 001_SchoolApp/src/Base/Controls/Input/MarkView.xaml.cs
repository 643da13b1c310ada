using System.Windows.Input;
using SchoolApp.Base.Popups;
using SchoolApp.Base.Session;
using SchoolApp.Models;
using SchoolApp.Pages.Diaries;
using SchoolApp.Resx;
using SchoolApp.Shared.Models;

namespace SchoolApp.Base.Controls.Input;

public partial class MarkView : ContentView
{
    public static BindableProperty TitleProperty =
        BindableProperty.Create(nameof(Title), typeof(string), typeof(MarkView), null, BindingMode.TwoWay);
    public static BindableProperty PlaceholderProperty =
        BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(MarkView), null, BindingMode.TwoWay);
    public static BindableProperty MarkProperty =
        BindableProperty.Create(nameof(Mark), typeof(int?), typeof(MarkView), null, BindingMode.TwoWay);
    public static BindableProperty TimetableDayProperty =
        BindableProperty.Create(nameof(TimetableDay), typeof(DateTime), typeof(MarkView), null, BindingMode.TwoWay);
    public static BindableProperty MarkTypeProperty =
        BindableProperty.Create(nameof(MarkType), typeof(MarkTypeModel), typeof(MarkView), null, BindingMode.TwoWay);

    public MarkView()
    {
        InitializeComponent();
        // Only the inner layout gets this control as its binding context, so the XAML can bind to
        // Title, Placeholder and Mark while the control keeps the context from its parent for
        // outside bindings.
        StackContent.BindingContext = this;
    }

    public ICommand ChangeMarkCommand => new Command(async () =>
    {
        // Editing is allowed when the mark type has no cutoff date or the lesson day is on or
        // after the cutoff; a day one before the cutoff falls to the toast instead.
        if (MarkType?.LastEditableDate == null || (TimetableDay >= MarkType?.LastEditableDate))
        {
            // A null MarkType or any type other than these two opens nothing.
            switch (MarkType?.Type)
            {
                case MarkTypeType.Category:
                    // Category marks open a selection popup with no preselected value and empty
                    // option lists, tinted with the mark type's colour.
                    await PopupPageNavigation.NavigateAsync(new MarkSelectionPopupPage(new MarkSelectionViewModel(
                        applySelectedResult,
                        null,
                        new List<MarkTypeValue>(),
                        new List<MarkClassCharacteristic>(),
                        ResourceStrings.Mark,
                        MarkType.Color)));
                    break;

                case MarkTypeType.Numeric:
                    // Numeric marks open a number popup that starts from the current mark, or from
                    // 0 when there is none.
                    await PopupPageNavigation.NavigateAsync(new MarkNumberPopupPage(new MarkNumberViewModel(
                        applySelectedResult,
                        Mark ?? 0,
                        new List<MarkClassCharacteristic>(),
                        ResourceStrings.Mark,
                        MarkType.Color)));
                    break;
            }
        }
        else
        {
            // The toast stays up for the number of seconds set in the session constant.
            Acr.UserDialogs.UserDialogs.Instance.Toast(ResourceStrings.YouCannotEditMarksForPreviousPeriod, TimeSpan.FromSeconds(Session.Session.USERDIALOGS_TOAST_DURATION));
        }
    });

    /// <summary>
    /// Both popups call this back with the chosen item. A null item clears the mark, and the
    /// two-way Mark binding passes the new value to the bound source.
    /// </summary>
    private void applySelectedResult(MarkSelectionItemModel selectedItem)
    {
        Mark = selectedItem?.MarkValue;
    }

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public string Placeholder
    {
        get => (string)GetValue(PlaceholderProperty);
        set => SetValue(PlaceholderProperty, value);
    }

    public int? Mark
    {
        get => (int?)GetValue(MarkProperty);
        set => SetValue(MarkProperty, value);
    }

    public DateTime TimetableDay
    {
        get => (DateTime)GetValue(TimetableDayProperty);
        set => SetValue(TimetableDayProperty, value);
    }

    public MarkTypeModel MarkType
    {
        get => (MarkTypeModel)GetValue(MarkTypeProperty);
        set => SetValue(MarkTypeProperty, value);
    }
}
