/*
 * Stacks two labels in a single Grid cell: a circle glyph behind and the icon glyph in front, both
 * centred, so the icon appears inside the circle. The template is assigned in the constructor, and
 * BaseButton builds it at once with the button as binding context. The class derives from
 * BaseButton directly, so its icon properties, IconFontFamily included, are its own and not those
 * of BaseIconButton.
 */
namespace SchoolApp.Base.Controls.Buttons
{
    /// <summary>
    /// Button that shows an icon glyph (IconText) over a filled circle glyph of CircleFontSize in
    /// CircleTextColor.
    /// </summary>
    public class CircleIconButton : BaseButton
    {
        // filled circle of the Font Awesome solid font
        private const string CircleGlyph = "\uF111";

        public static readonly BindableProperty CircleTextColorProperty =
            BindableProperty.Create(nameof(CircleTextColor), typeof(Color), typeof(CircleIconButton), null);

        /// <summary>
        /// The circle is a font glyph, so its size follows CircleFontSize. It has to stay larger
        /// than IconFontSize (30 against 12 by default) for the circle to enclose the icon.
        /// </summary>
        public static readonly BindableProperty CircleFontSizeProperty =
            BindableProperty.Create(nameof(CircleFontSize), typeof(double), typeof(CircleIconButton), 30d);

        public static readonly BindableProperty IconTextProperty =
            BindableProperty.Create(nameof(IconText), typeof(string), typeof(CircleIconButton), default(string));

        public static readonly BindableProperty IconTextColorProperty =
            BindableProperty.Create(nameof(IconTextColor), typeof(Color), typeof(CircleIconButton), null);

        public static readonly BindableProperty IconFontFamilyProperty =
            BindableProperty.Create(nameof(IconFontFamily), typeof(string), typeof(CircleIconButton), default(string));

        public static readonly BindableProperty IconFontSizeProperty =
            BindableProperty.Create(nameof(IconFontSize), typeof(double), typeof(CircleIconButton), 12d);

        public CircleIconButton()
        {
            // The template is built during construction, before any XAML values are applied. The
            // labels still pick those values up later, because they are bindings rather than
            // copies.
            ButtonContent = new DataTemplate(() =>
            {
                // A Grid with no row or column definitions has one cell, so its children overlap
                // and the order in which they are added decides which is drawn on top.
                var grid = new Grid();

                // The font family is fixed here and cannot be bound. Only the colour and size of
                // the circle can be changed.
                var circleLabel = new Label
                {
                    Text = CircleGlyph,
                    FontFamily = "FASolidFontFamily",
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                circleLabel.SetBinding(Label.TextColorProperty, nameof(CircleTextColor));
                circleLabel.SetBinding(Label.FontSizeProperty, nameof(CircleFontSize));
                grid.Children.Add(circleLabel);

                var iconLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                iconLabel.SetBinding(Label.TextProperty, nameof(IconText));
                iconLabel.SetBinding(Label.TextColorProperty, nameof(IconTextColor));
                iconLabel.SetBinding(Label.FontFamilyProperty, nameof(IconFontFamily));
                iconLabel.SetBinding(Label.FontSizeProperty, nameof(IconFontSize));
                // The icon is added after the circle, so it is drawn above it.
                grid.Children.Add(iconLabel);

                return grid;
            });
        }

        public Color CircleTextColor
        {
            get => (Color)GetValue(CircleTextColorProperty);
            set => SetValue(CircleTextColorProperty, value);
        }

        public double CircleFontSize
        {
            get => (double)GetValue(CircleFontSizeProperty);
            set => SetValue(CircleFontSizeProperty, value);
        }

        public string IconText
        {
            get => (string)GetValue(IconTextProperty);
            set => SetValue(IconTextProperty, value);
        }

        public Color IconTextColor
        {
            get => (Color)GetValue(IconTextColorProperty);
            set => SetValue(IconTextColorProperty, value);
        }

        public string IconFontFamily
        {
            get => (string)GetValue(IconFontFamilyProperty);
            set => SetValue(IconFontFamilyProperty, value);
        }

        public double IconFontSize
        {
            get => (double)GetValue(IconFontSizeProperty);
            set => SetValue(IconFontSizeProperty, value);
        }
    }
}
