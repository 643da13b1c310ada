/*
 * Adds icon properties to BaseButton and a helper that builds a label showing the glyph.
 * Subclasses call CreateIconLabel inside their ButtonContent templates. The label binds by path
 * only, so it shows the button's values once BaseButton gives the template content the button as
 * its binding context.
 */
namespace SchoolApp.Base.Controls.Buttons
{
    /// <summary>
    /// Button that shows a font glyph: Icon drawn with IconFontFamily, IconColor and IconSize.
    /// </summary>
    public class BaseIconButton : BaseButton
    {
        public static readonly BindableProperty IconProperty =
            BindableProperty.Create(nameof(Icon), typeof(string), typeof(BaseIconButton), default(string));

        public static readonly BindableProperty IconFontFamilyProperty =
            BindableProperty.Create(nameof(IconFontFamily), typeof(string), typeof(BaseIconButton), default(string));

        public static readonly BindableProperty IconColorProperty =
            BindableProperty.Create(nameof(IconColor), typeof(Color), typeof(BaseIconButton), null);

        /// <summary>
        /// Unless it is overridden, the glyph is drawn at font size 24.
        /// </summary>
        public static readonly BindableProperty IconSizeProperty =
            BindableProperty.Create(nameof(IconSize), typeof(double), typeof(BaseIconButton), 24d);

        public string Icon
        {
            get => (string)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public string IconFontFamily
        {
            get => (string)GetValue(IconFontFamilyProperty);
            set => SetValue(IconFontFamilyProperty, value);
        }

        public Color IconColor
        {
            get => (Color)GetValue(IconColorProperty);
            set => SetValue(IconColorProperty, value);
        }

        public double IconSize
        {
            get => (double)GetValue(IconSizeProperty);
            set => SetValue(IconSizeProperty, value);
        }

        /// <summary>
        /// This returns a new label on every call, because a template may create its content more
        /// than once. The paths resolve only when the label's binding context is this button.
        /// </summary>
        protected Label CreateIconLabel()
        {
            var iconLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            iconLabel.SetBinding(Label.TextProperty, nameof(Icon));
            iconLabel.SetBinding(Label.FontFamilyProperty, nameof(IconFontFamily));
            iconLabel.SetBinding(Label.TextColorProperty, nameof(IconColor));
            iconLabel.SetBinding(Label.FontSizeProperty, nameof(IconSize));
            return iconLabel;
        }
    }
}
