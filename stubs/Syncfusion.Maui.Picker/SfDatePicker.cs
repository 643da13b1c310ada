// Stand-in for Syncfusion.Maui.Picker's SfDatePicker and its header, column header, footer and selection
// views: while IsOpen it shows its header text, a DatePicker for SelectedDate and OK/Cancel buttons that raise
// OkButtonClicked and CancelButtonClicked; closing raises Closed.
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.Picker
{
    public enum PickerMode
    {
        Default,
        Dialog,
        RelativeDialog,
    }

    public enum DatePickerFormat
    {
        Default,
        dd_MM_yyyy,
        MM_dd_yyyy,
        yyyy_MM_dd,
    }

    public class PickerTextStyle : BindableObject
    {
        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(PickerTextStyle), 14d);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(PickerTextStyle), null);

        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }

        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    }

    public class PickerHeaderView : BindableObject
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(PickerHeaderView), null);

        public static readonly BindableProperty HeightProperty =
            BindableProperty.Create(nameof(Height), typeof(double), typeof(PickerHeaderView), 0d);

        public static readonly BindableProperty BackgroundProperty =
            BindableProperty.Create(nameof(Background), typeof(Brush), typeof(PickerHeaderView), null);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }

        public double Height { get => (double)GetValue(HeightProperty); set => SetValue(HeightProperty, value); }

        public Brush Background { get => (Brush)GetValue(BackgroundProperty); set => SetValue(BackgroundProperty, value); }
    }

    public class DatePickerColumnHeaderView : BindableObject
    {
        public static readonly BindableProperty DayHeaderTextProperty =
            BindableProperty.Create(nameof(DayHeaderText), typeof(string), typeof(DatePickerColumnHeaderView), "Day");

        public static readonly BindableProperty MonthHeaderTextProperty =
            BindableProperty.Create(nameof(MonthHeaderText), typeof(string), typeof(DatePickerColumnHeaderView), "Month");

        public static readonly BindableProperty YearHeaderTextProperty =
            BindableProperty.Create(nameof(YearHeaderText), typeof(string), typeof(DatePickerColumnHeaderView), "Year");

        public string DayHeaderText { get => (string)GetValue(DayHeaderTextProperty); set => SetValue(DayHeaderTextProperty, value); }

        public string MonthHeaderText { get => (string)GetValue(MonthHeaderTextProperty); set => SetValue(MonthHeaderTextProperty, value); }

        public string YearHeaderText { get => (string)GetValue(YearHeaderTextProperty); set => SetValue(YearHeaderTextProperty, value); }
    }

    public class PickerFooterView : BindableObject
    {
        public static readonly BindableProperty HeightProperty =
            BindableProperty.Create(nameof(Height), typeof(double), typeof(PickerFooterView), 0d);

        public static readonly BindableProperty ShowOkButtonProperty =
            BindableProperty.Create(nameof(ShowOkButton), typeof(bool), typeof(PickerFooterView), true);

        public static readonly BindableProperty OkButtonTextProperty =
            BindableProperty.Create(nameof(OkButtonText), typeof(string), typeof(PickerFooterView), "OK");

        public static readonly BindableProperty CancelButtonTextProperty =
            BindableProperty.Create(nameof(CancelButtonText), typeof(string), typeof(PickerFooterView), "Cancel");

        public static readonly BindableProperty BackgroundProperty =
            BindableProperty.Create(nameof(Background), typeof(Brush), typeof(PickerFooterView), null);

        public static readonly BindableProperty TextStyleProperty =
            BindableProperty.Create(nameof(TextStyle), typeof(PickerTextStyle), typeof(PickerFooterView), null);

        public double Height { get => (double)GetValue(HeightProperty); set => SetValue(HeightProperty, value); }

        public bool ShowOkButton { get => (bool)GetValue(ShowOkButtonProperty); set => SetValue(ShowOkButtonProperty, value); }

        public string OkButtonText { get => (string)GetValue(OkButtonTextProperty); set => SetValue(OkButtonTextProperty, value); }

        public string CancelButtonText { get => (string)GetValue(CancelButtonTextProperty); set => SetValue(CancelButtonTextProperty, value); }

        public Brush Background { get => (Brush)GetValue(BackgroundProperty); set => SetValue(BackgroundProperty, value); }

        public PickerTextStyle TextStyle { get => (PickerTextStyle)GetValue(TextStyleProperty); set => SetValue(TextStyleProperty, value); }
    }

    public class PickerSelectionView : BindableObject
    {
        public static readonly BindableProperty BackgroundProperty =
            BindableProperty.Create(nameof(Background), typeof(Brush), typeof(PickerSelectionView), null);

        public static readonly BindableProperty StrokeProperty =
            BindableProperty.Create(nameof(Stroke), typeof(Color), typeof(PickerSelectionView), null);

        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(PickerSelectionView), default(CornerRadius));

        public static readonly BindableProperty PaddingProperty =
            BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(PickerSelectionView), default(Thickness));

        public Brush Background { get => (Brush)GetValue(BackgroundProperty); set => SetValue(BackgroundProperty, value); }

        public Color Stroke { get => (Color)GetValue(StrokeProperty); set => SetValue(StrokeProperty, value); }

        public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }

        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
    }

    public class SfDatePicker : ContentView
    {
        public static readonly BindableProperty SelectedDateProperty =
            BindableProperty.Create(nameof(SelectedDate), typeof(DateTime?), typeof(SfDatePicker), DateTime.Today, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((SfDatePicker)b).datePicker.Date = ((DateTime?)n) ?? DateTime.Today);

        public static readonly BindableProperty IsOpenProperty =
            BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfDatePicker), false,
                propertyChanged: (b, o, n) => ((SfDatePicker)b).OnIsOpenChanged((bool)n));

        public static readonly BindableProperty ModeProperty =
            BindableProperty.Create(nameof(Mode), typeof(PickerMode), typeof(SfDatePicker), PickerMode.Default,
                propertyChanged: (b, o, n) => ((SfDatePicker)b).UpdateVisibility());

        /// <summary>
        /// The enum only picks a display pattern for the platform DatePicker, such as "dd.MM.yyyy",
        /// and "d" for Default; the library instead orders its day, month and year columns by this
        /// value.
        /// </summary>
        public static readonly BindableProperty FormatProperty =
            BindableProperty.Create(nameof(Format), typeof(DatePickerFormat), typeof(SfDatePicker), DatePickerFormat.Default,
                propertyChanged: (b, o, n) => ((SfDatePicker)b).datePicker.Format = (DatePickerFormat)n switch
                {
                    DatePickerFormat.dd_MM_yyyy => "dd.MM.yyyy",
                    DatePickerFormat.MM_dd_yyyy => "MM.dd.yyyy",
                    DatePickerFormat.yyyy_MM_dd => "yyyy.MM.dd",
                    _ => "d",
                });

        public static readonly BindableProperty HeaderViewProperty =
            BindableProperty.Create(nameof(HeaderView), typeof(PickerHeaderView), typeof(SfDatePicker), null, propertyChanged: Build);

        /// <summary>
        /// The stub stores ColumnHeaderView but never reads it, so no Day, Month or Year captions
        /// appear; the library draws these texts above its columns.
        /// </summary>
        public static readonly BindableProperty ColumnHeaderViewProperty =
            BindableProperty.Create(nameof(ColumnHeaderView), typeof(DatePickerColumnHeaderView), typeof(SfDatePicker), null);

        public static readonly BindableProperty FooterViewProperty =
            BindableProperty.Create(nameof(FooterView), typeof(PickerFooterView), typeof(SfDatePicker), null, propertyChanged: Build);

        /// <summary>
        /// The stub never reads SelectionView, so its background, stroke, corner radius and padding
        /// change nothing on screen, unlike the library, which styles the highlighted row with
        /// them.
        /// </summary>
        public static readonly BindableProperty SelectionViewProperty =
            BindableProperty.Create(nameof(SelectionView), typeof(PickerSelectionView), typeof(SfDatePicker), null);

        /// <summary>
        /// A single platform DatePicker takes the place of the library's scrolling day, month and
        /// year columns, so the date is picked through the platform's own control.
        /// </summary>
        readonly DatePicker datePicker = new DatePicker { Date = DateTime.Today };

        public event EventHandler<EventArgs> OkButtonClicked;

        public event EventHandler<EventArgs> CancelButtonClicked;

        public event EventHandler<EventArgs> Closed;

        public SfDatePicker()
        {
            datePicker.DateSelected += (s, e) => SelectedDate = e.NewDate;
            Build();
            UpdateVisibility();
        }

        public DateTime? SelectedDate { get => (DateTime?)GetValue(SelectedDateProperty); set => SetValue(SelectedDateProperty, value); }

        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }

        public PickerMode Mode { get => (PickerMode)GetValue(ModeProperty); set => SetValue(ModeProperty, value); }

        public DatePickerFormat Format { get => (DatePickerFormat)GetValue(FormatProperty); set => SetValue(FormatProperty, value); }

        public PickerHeaderView HeaderView { get => (PickerHeaderView)GetValue(HeaderViewProperty); set => SetValue(HeaderViewProperty, value); }

        public DatePickerColumnHeaderView ColumnHeaderView { get => (DatePickerColumnHeaderView)GetValue(ColumnHeaderViewProperty); set => SetValue(ColumnHeaderViewProperty, value); }

        public PickerFooterView FooterView { get => (PickerFooterView)GetValue(FooterViewProperty); set => SetValue(FooterViewProperty, value); }

        public PickerSelectionView SelectionView { get => (PickerSelectionView)GetValue(SelectionViewProperty); set => SetValue(SelectionViewProperty, value); }

        static void Build(BindableObject bindable, object oldValue, object newValue) => ((SfDatePicker)bindable).Build();

        void Build()
        {
            var layout = new VerticalStackLayout();
            if (HeaderView != null)
            {
                // HeaderView.Height is never read, and only Text stays bound. The background is
                // copied once, so changing it later has no effect until HeaderView is replaced,
                // whereas the library sizes the header by Height and updates live.
                var header = new Label { Background = HeaderView.Background, BindingContext = HeaderView };
                header.SetBinding(Label.TextProperty, nameof(PickerHeaderView.Text));
                layout.Children.Add(header);
            }
            layout.Children.Add(datePicker);

            var footer = FooterView;
            // FooterView's Height and TextStyle are never read, and its texts are copied only when
            // FooterView is set. The stub therefore always shows the buttons at their default size
            // and style, while the library lays the footer out by Height.
            var ok = new Button { Text = footer?.OkButtonText ?? "OK", IsVisible = footer?.ShowOkButton ?? true };
            ok.Clicked += (s, e) =>
            {
                SelectedDate = datePicker.Date;
                OkButtonClicked?.Invoke(this, EventArgs.Empty);
            };
            var cancel = new Button { Text = footer?.CancelButtonText ?? "Cancel" };
            cancel.Clicked += (s, e) => CancelButtonClicked?.Invoke(this, EventArgs.Empty);
            layout.Children.Add(new HorizontalStackLayout { HorizontalOptions = LayoutOptions.End, Background = footer?.Background, Children = { cancel, ok } });
            Content = layout;
        }

        void UpdateVisibility()
        {
            // Outside Default mode the stub only shows or hides itself in place while IsOpen is
            // true, while the library opens the picker as a dialog over the page.
            IsVisible = Mode == PickerMode.Default || IsOpen;
        }

        void OnIsOpenChanged(bool isOpen)
        {
            UpdateVisibility();
            if (!isOpen)
                Closed?.Invoke(this, EventArgs.Empty);
        }
    }
}
