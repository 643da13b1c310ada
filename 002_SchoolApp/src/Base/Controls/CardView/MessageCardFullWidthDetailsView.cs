/*
 * Builds the text section for a MessageCard: a bold formatted title over a one-line description,
 * both left-aligned at size 10 on a white background.
 */
using Xamarin.Forms;
using SchoolApp.Localization;

namespace SchoolApp.Base.Controls.CardView
{
    public class MessageCardFullWidthDetailsView : ContentView
    {
        /// <summary>
        /// Integer unit, screen width / 30; 12 on a 360-wide screen.
        /// </summary>
        int sizePoint = App.ScreenWidth / 30;

        public MessageCardFullWidthDetailsView(MessageCard card)
        {
            this.BackgroundColor = Color.White;

            CustomLabel TitleLabel = new CustomLabel
            {
                FormattedText = card.TitleFormatted,
                FontSizeSP = 10,
                TextColor = CardColor.LightTextColor,
                HorizontalTextAlignment = TextAlignment.Start,
                FontAttributes = FontAttributes.Bold
            };

            CustomMultiLineLabel DescriptionLabel = new CustomMultiLineLabel
            {
                FormattedText = card.Description,
                FontSizeSP = 10,
                TextColor = CardColor.LightTextColor,
                HorizontalTextAlignment = TextAlignment.Start,
                Lines = 1
            };

            // One unit of padding on the left and two on the right keeps the text clear of both
            // edges, e.g. 12 and 24 on a 360-wide screen.
            StackLayout ContentLayout = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(sizePoint, 0, sizePoint * 2, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = { TitleLabel, DescriptionLabel }
            };

            this.Content = ContentLayout;
        }
    }
}
