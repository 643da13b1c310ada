/*
 * Shows a single centred label bound to the button's five text properties. BaseButton sets the
 * label's binding context to the button, so the paths resolve.
 */
namespace SchoolApp.Base.Controls.Buttons
{
    /// <summary>
    /// Button that shows its Text centred.
    /// </summary>
    public class TextButton : BaseButton
    {
        public TextButton()
        {
            ButtonContent = new DataTemplate(() =>
            {
                var label = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                label.SetBinding(Label.TextProperty, nameof(Text));
                label.SetBinding(Label.TextColorProperty, nameof(TextColor));
                label.SetBinding(Label.FontSizeProperty, nameof(FontSize));
                label.SetBinding(Label.FontFamilyProperty, nameof(FontFamily));
                label.SetBinding(Label.TextTransformProperty, nameof(TextTransform));
                return label;
            });
        }
    }
}
