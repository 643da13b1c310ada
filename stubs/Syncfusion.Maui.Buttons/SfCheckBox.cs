// Stand-in for Syncfusion.Maui.Buttons' ToggleButton and SfCheckBox: a CheckBox coloured by its checked state
// that also carries its Text.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.Buttons
{
    /// <summary>
    /// Text, TextColor, FontFamily and FontSize are only stored in this stub: a CheckBox has no
    /// label, so the text never shows, unlike Syncfusion's SfCheckBox, which draws its Text beside
    /// the box.
    /// </summary>
    public class ToggleButton : CheckBox
    {
        public static readonly BindableProperty CheckedColorProperty =
            BindableProperty.Create(nameof(CheckedColor), typeof(Color), typeof(ToggleButton), null, propertyChanged: UpdateColor);

        public static readonly BindableProperty UncheckedColorProperty =
            BindableProperty.Create(nameof(UncheckedColor), typeof(Color), typeof(ToggleButton), null, propertyChanged: UpdateColor);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(ToggleButton), null);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(ToggleButton), null);

        public static readonly BindableProperty FontFamilyProperty =
            BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(ToggleButton), null);

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(ToggleButton), 14d);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }

        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }

        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }

        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }

        public ToggleButton()
        {
            CheckedChanged += (s, e) => UpdateColor(this, null, null);
        }

        public Color CheckedColor { get => (Color)GetValue(CheckedColorProperty); set => SetValue(CheckedColorProperty, value); }

        public Color UncheckedColor { get => (Color)GetValue(UncheckedColorProperty); set => SetValue(UncheckedColorProperty, value); }

        static void UpdateColor(BindableObject bindable, object oldValue, object newValue)
        {
            var box = (ToggleButton)bindable;
            box.Color = box.IsChecked ? box.CheckedColor : box.UncheckedColor;
        }
    }

    public class SfCheckBox : ToggleButton
    {
    }
}
