// Stand-in for Syncfusion.Maui.Inputs' SfNumericEntry: an Entry that shows Value in CustomFormat and turns
// typed text back into a Value kept between Minimum and Maximum.
using System.Globalization;
using Microsoft.Maui.Controls;

namespace Syncfusion.Maui.Inputs
{
    public enum NumericEntryUpDownPlacementMode
    {
        Hidden,
        Inline,
        InlineVertical,
    }

    public class SfNumericEntry : Entry
    {
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(double?), typeof(SfNumericEntry), null, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((SfNumericEntry)b).ShowValue());

        public static readonly BindableProperty MinimumProperty =
            BindableProperty.Create(nameof(Minimum), typeof(double), typeof(SfNumericEntry), double.MinValue);

        public static readonly BindableProperty MaximumProperty =
            BindableProperty.Create(nameof(Maximum), typeof(double), typeof(SfNumericEntry), double.MaxValue);

        /// <summary>
        /// SmallChange and UpDownPlacementMode are only stored, because this stub draws no up and
        /// down buttons. The library's SfNumericEntry shows them when placed Inline or
        /// InlineVertical, and they step Value by SmallChange.
        /// </summary>
        public static readonly BindableProperty SmallChangeProperty =
            BindableProperty.Create(nameof(SmallChange), typeof(double), typeof(SfNumericEntry), 1d);

        public static readonly BindableProperty CustomFormatProperty =
            BindableProperty.Create(nameof(CustomFormat), typeof(string), typeof(SfNumericEntry), null,
                propertyChanged: (b, o, n) => ((SfNumericEntry)b).ShowValue());

        /// <summary>
        /// ShowClearButton is only stored and no clear button is drawn. The library control shows
        /// one that empties the entry.
        /// </summary>
        public static readonly BindableProperty ShowClearButtonProperty =
            BindableProperty.Create(nameof(ShowClearButton), typeof(bool), typeof(SfNumericEntry), true);

        public static readonly BindableProperty UpDownPlacementModeProperty =
            BindableProperty.Create(nameof(UpDownPlacementMode), typeof(NumericEntryUpDownPlacementMode), typeof(SfNumericEntry), NumericEntryUpDownPlacementMode.Hidden);

        bool showing;

        public SfNumericEntry()
        {
            Keyboard = Keyboard.Numeric;
            TextChanged += (s, e) => ReadText();
            Unfocused += (s, e) => ShowValue();
        }

        public double? Value { get => (double?)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }

        public double Maximum { get => (double)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }

        public double SmallChange { get => (double)GetValue(SmallChangeProperty); set => SetValue(SmallChangeProperty, value); }

        public string CustomFormat { get => (string)GetValue(CustomFormatProperty); set => SetValue(CustomFormatProperty, value); }

        public bool ShowClearButton { get => (bool)GetValue(ShowClearButtonProperty); set => SetValue(ShowClearButtonProperty, value); }

        public NumericEntryUpDownPlacementMode UpDownPlacementMode { get => (NumericEntryUpDownPlacementMode)GetValue(UpDownPlacementModeProperty); set => SetValue(UpDownPlacementModeProperty, value); }

        void ShowValue()
        {
            showing = true;
            Text = Value?.ToString(CustomFormat, CultureInfo.CurrentCulture);
            showing = false;
        }

        void ReadText()
        {
            if (showing)
                return;
            if (string.IsNullOrWhiteSpace(Text))
            {
                Value = null;
                return;
            }
            if (double.TryParse(Text, NumberStyles.Number, CultureInfo.CurrentCulture, out var number))
            {
                showing = true;
                Value = Math.Clamp(number, Minimum, Math.Max(Minimum, Maximum));
                showing = false;
            }
        }
    }
}
