/*
 * The template is just CreateIconLabel, so the button shows a single centred glyph. Text and the
 * other text properties never appear.
 */
namespace SchoolApp.Base.Controls.Buttons
{
    /// <summary>
    /// Button that shows only its icon glyph.
    /// </summary>
    public class IconButton : BaseIconButton
    {
        public static readonly BindableProperty HideOnFocusProperty =
            BindableProperty.Create(nameof(HideOnFocus), typeof(bool), typeof(IconButton), false);

        public IconButton()
        {
            // The method group is the template's factory, so every CreateContent call builds a new
            // label.
            ButtonContent = new DataTemplate(CreateIconLabel);
        }

        public bool HideOnFocus
        {
            get => (bool)GetValue(HideOnFocusProperty);
            set => SetValue(HideOnFocusProperty, value);
        }
    }
}
