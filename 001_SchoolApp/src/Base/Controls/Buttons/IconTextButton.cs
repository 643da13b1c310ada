/*
 * Shows the glyph label followed by a label for Text, 8 units apart and centred as a row. The text
 * label binds the button's five text properties by path. The paths resolve because the row gets
 * the button as binding context from BaseButton and its children inherit it.
 */
namespace SchoolApp.Base.Controls.Buttons
{
    /// <summary>
    /// Button that shows its icon glyph followed by its Text.
    /// </summary>
    public class IconTextButton : BaseIconButton
    {
        public IconTextButton()
        {
            ButtonContent = new DataTemplate(() =>
            {
                var layout = new HorizontalStackLayout
                {
                    Spacing = 8,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                // The icon is added first so that it sits to the left of the text.
                layout.Children.Add(CreateIconLabel());

                var label = new Label { VerticalOptions = LayoutOptions.Center };
                label.SetBinding(Label.TextProperty, nameof(Text));
                label.SetBinding(Label.TextColorProperty, nameof(TextColor));
                label.SetBinding(Label.FontSizeProperty, nameof(FontSize));
                label.SetBinding(Label.FontFamilyProperty, nameof(FontFamily));
                label.SetBinding(Label.TextTransformProperty, nameof(TextTransform));
                layout.Children.Add(label);
                return layout;
            });
        }
    }
}
