/*
 * A Label whose icon properties are copied into Label properties by their change callbacks:
 * IconName to Text through the lookup table, IconFontSize to FontSize, IconColor to TextColor and
 * IconFontFamily to FontFamily. The callbacks run only when a value changes. A property left at
 * its default is therefore never copied, so an unset IconFontSize leaves the Label's own FontSize
 * as it is rather than applying 14.
 */
namespace SchoolApp.Base.Icons
{
    /// <summary>
    /// Font icon picked by name: IconName selects the glyph (Font Awesome code point) drawn in
    /// IconFontFamily with IconFontSize and IconColor.
    /// </summary>
    public class MiaIconView : Label
    {
        // Names the XAML uses, with their Font Awesome code points.
        private static readonly Dictionary<string, string> Glyphs = new Dictionary<string, string>
        {
            { "SmileyIcon", "\uf118" },
            { "ThumbsUp", "\uf164" },
            { "ThumbsDown", "\uf165" }
        };

        /// <summary>
        /// An unknown or null name sets Text to null, so the previous glyph disappears. For
        /// example, "ThumbsUp" gives its code point, but "thumbsup" gives null because the
        /// dictionary lookup is case-sensitive.
        /// </summary>
        public static readonly BindableProperty IconNameProperty =
            BindableProperty.Create(nameof(IconName), typeof(string), typeof(MiaIconView), null,
                propertyChanged: (bindable, oldValue, newValue) =>
                    ((MiaIconView)bindable).Text = newValue is string name && Glyphs.TryGetValue(name, out var glyph) ? glyph : null);

        public static readonly BindableProperty IconFontSizeProperty =
            BindableProperty.Create(nameof(IconFontSize), typeof(double), typeof(MiaIconView), 14d,
                propertyChanged: (bindable, oldValue, newValue) => ((MiaIconView)bindable).FontSize = (double)newValue);

        public static readonly BindableProperty IconColorProperty =
            BindableProperty.Create(nameof(IconColor), typeof(Color), typeof(MiaIconView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((MiaIconView)bindable).TextColor = (Color)newValue);

        public static readonly BindableProperty IconFontFamilyProperty =
            BindableProperty.Create(nameof(IconFontFamily), typeof(string), typeof(MiaIconView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((MiaIconView)bindable).FontFamily = (string)newValue);

        public MiaIconView()
        {
            // Centred on both axes, so the glyph stays in the middle when the label is laid out
            // larger than the character.
            HorizontalTextAlignment = TextAlignment.Center;
            VerticalTextAlignment = TextAlignment.Center;
        }

        public string IconName
        {
            get => (string)GetValue(IconNameProperty);
            set => SetValue(IconNameProperty, value);
        }

        public double IconFontSize
        {
            get => (double)GetValue(IconFontSizeProperty);
            set => SetValue(IconFontSizeProperty, value);
        }

        public Color IconColor
        {
            get => (Color)GetValue(IconColorProperty);
            set => SetValue(IconColorProperty, value);
        }

        public string IconFontFamily
        {
            get => (string)GetValue(IconFontFamilyProperty);
            set => SetValue(IconFontFamilyProperty, value);
        }
    }
}
