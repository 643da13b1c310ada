
/*
 * Builds the middle section of a CardView: a bold formatted title over a description, stacked with
 * no spacing and centred vertically.
 */
namespace SchoolApp.Base.Controls.CardView
{
    public class CardDetailsView : ContentView
    {
        /// <summary>
        /// Integer division of the screen width, e.g. 360 / 30 = 12, used here as the left inset of
        /// the text.
        /// </summary>
        int sizePoint = App.ScreenWidth / 30;

        public CardDetailsView(Card card)
        {
            this.BackgroundColor = Colors.White;

            CustomLabel TitleLabel = new CustomLabel
            {
                FormattedText = card.TitleFormatted,
                FontSizeSP = 18,
                TextColor = CardColor.LightTextColor,
                FontAttributes = FontAttributes.Bold
            };

            // The string Description becomes a FormattedString through its implicit conversion.
            CustomMultiLineLabel DescriptionLabel = new CustomMultiLineLabel
            {
                FormattedText = card.Description,
                FontSize = 12,
                TextColor = CardColor.LightTextColor,
                Lines = 2
            };

            StackLayout ContentLayout = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(sizePoint, 0, 0, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = { TitleLabel, DescriptionLabel }
            };

            this.Content = ContentLayout;
        }
    }
}
