/*
 * Renders a Card as a framed, shadowed grid with a coloured stripe on the left, an optional image
 * on top, the details and right-hand title in the middle, and a two-part footer for status and
 * action. Setting the bindable Card property rebuilds the whole tree through Initialize, and a
 * null Card clears the content. Values are copied from the Card into the child views at build time
 * rather than bound. Later edits to the same Card's fields therefore do not show until a new Card
 * is set or Initialize is called again.
 */
using System;

namespace SchoolApp.Base.Controls.CardView
{
    public class CardView : ContentView
    {
        /// <summary>
        /// Integer size unit taken from the screen width. On a 360-wide screen it is 12, which
        /// gives a 4-wide stripe column, a 96-wide action column, a 120-high image row, a 66-high
        /// details row and a 30-high footer row.
        /// </summary>
        int sizePoint = App.ScreenWidth / 30;

        public CardView()
        {
        }

        #region "Bindable properties"

        /// <summary>
        /// The change callback runs for each new value: null empties Content, and anything else
        /// rebuilds the card from scratch, discarding the previous views.
        /// </summary>
        public static readonly BindableProperty CardProperty =
            BindableProperty.Create(nameof(Card), typeof(Card), typeof(CardView), null,
                propertyChanged: (bindable, oldValue, newValue) => { if (newValue == null) { ((CardView)bindable).Content = null; return; } ((CardView)bindable).Initialize((Card)newValue); },
                defaultBindingMode: BindingMode.TwoWay);

        public Card Card
        {
            get { return (Card)GetValue(CardProperty); }
            set { SetValue(CardProperty, value); }
        }

        #endregion

        #region "Public methods"

        /// <summary>
        /// card must be non-null because its fields are read directly; each call replaces Content
        /// with a freshly built frame.
        /// </summary>
        public void Initialize(Card card)
        {
            // The border colour shows through the 1-unit padding and the row and column spacing,
            // drawing thin lines around and between cells. There is no left padding, so the stripe
            // touches the frame edge.
            Grid CardGrid = new Grid()
            {
                Padding = new Thickness(0, 1, 1, 1),
                RowSpacing = 1,
                ColumnSpacing = 1,
                BackgroundColor = CardColor.CardBorderColor,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(sizePoint/3, GridUnitType.Absolute)},
                        new ColumnDefinition { Width = GridLength.Star},
                        new ColumnDefinition { Width = new GridLength(sizePoint*8, GridUnitType.Absolute) }
                    }
            };

            // Without an image, the first row is kept but given zero height, so the row indexes
            // used below are the same in both branches.
            if (String.IsNullOrEmpty(card.ImageURL))
            {
                CardGrid.RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition { Height = new GridLength(0, GridUnitType.Absolute)},
                        new RowDefinition { Height = new GridLength(sizePoint*5.5, GridUnitType.Absolute) },
                        new RowDefinition { Height = new GridLength(sizePoint*2.5, GridUnitType.Absolute) }
                    };
            }
            else
            {
                CardGrid.RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition { Height = new GridLength(sizePoint*10, GridUnitType.Absolute)},
                        new RowDefinition { Height = new GridLength(sizePoint*5.5, GridUnitType.Absolute) },
                        new RowDefinition { Height = new GridLength(sizePoint*2.5, GridUnitType.Absolute) }
                    };

                // Spans columns 1 to 2 of row 0, leaving the stripe column free; AspectFill crops
                // the image to fill the cell.
                CardGrid.Add(new Image
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Source = card.ImageURL,
                    Aspect = Aspect.AspectFill
                }, 1, 3, 0, 1);
            }

            // The stripe occupies column 0 across all three rows.
            CardGrid.Add(new BoxView
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = card.CardColor
            }, 0, 1, 0, 3);

            // The details view spans columns 1 to 2 of row 1.
            CardGrid.Add(new CardDetailsView(card), 1, 3, 1, 2);

            // Shares the details cell and, because it is added later, draws over it at the right
            // end, inset by its margin.
            CardGrid.Add(new CustomLabel
            {
                Text = card.TitleRight,
                HorizontalOptions = LayoutOptions.End,
                FontSizeSP = 12,
                Margin = new Thickness(0, sizePoint, sizePoint, sizePoint)
            }, 1, 3, 1, 2);

            // Left footer cell (column 1, row 2) holds the status icon, the status text, and the
            // additional text, which expands to take the remaining width and aligns right.
            CardGrid.Add(new ContentView
            {
                BackgroundColor = CardColor.CardFooterBackgroundColor,
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Center,
                    Children =
                        {
                            new CustomImage
                                {
                                    Source = card.StatusMessageFileSource,
                                    HeightRequest = sizePoint,
                                    WidthRequest = sizePoint,
                                    Margin = new Thickness(sizePoint/3),
                                    VerticalOptions = LayoutOptions.Center,
                                    Foreground = CardColor.LightTextColor
                                },

                            new CustomLabel {
                                Text = card.StatusMessage,
                                FontSizeSP = 9,
                                FontAttributes = FontAttributes.Bold,
                                TextColor = CardColor.LightTextColor,
                                VerticalOptions = LayoutOptions.Center,
                                VerticalTextAlignment = TextAlignment.Center,
                                Margin = new Thickness(0, sizePoint/3, sizePoint/3, sizePoint/3)},

                            new CustomLabel {
                                Text = card.AdditionalStatusMessage,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                HorizontalTextAlignment = TextAlignment.End,
                                FontSizeSP = 9,
                                FontAttributes = FontAttributes.Bold,
                                TextColor = CardColor.LightTextColor,
                                VerticalOptions = LayoutOptions.Center,
                                VerticalTextAlignment = TextAlignment.Center,
                                Margin = new Thickness(0, sizePoint/3, sizePoint/3, sizePoint/3)}
                        }
                }
            }, 1, 2, 2, 3);

            // Right footer cell (column 2, row 2) centres the action text and icon, both tinted
            // with the card's colour.
            CardGrid.Add(new ContentView
            {
                BackgroundColor = CardColor.CardFooterBackgroundColor,
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Children =
                        {
                            new CustomLabel {
                                Text = card.ActionMessage,
                                FontSizeSP = 10,
                                FontAttributes = FontAttributes.Bold,
                                TextColor = card.CardColor,
                                VerticalOptions = LayoutOptions.Center,
                                VerticalTextAlignment = TextAlignment.Center,
                                Margin = new Thickness(sizePoint/3)},

                            new CustomImage
                                {
                                    Source = card.ActionMessageFileSource,
                                    HeightRequest = sizePoint*1.1,
                                    WidthRequest = sizePoint*1.1,
                                    Margin = new Thickness(sizePoint/3),
                                    VerticalOptions = LayoutOptions.Center,
                                    Foreground = card.CardColor
                                }
                        }
                }
            }, 2, 2);

            //Content layout with shadows and corners

            Frame CardFrame = new Frame
            {
                HasShadow = true,
                Margin = new Thickness(sizePoint, sizePoint, sizePoint, sizePoint / 4),
                Padding = (Thickness)0,
            };

            // Only a non-null Action gets a tap recognizer; a single tap anywhere on the frame
            // runs it through a Command.
            if (card.Action != null)
            {
                CardFrame.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    NumberOfTapsRequired = 1,
                    Command = new Command(card.Action),
                });
            }

            CardFrame.Content = CardGrid;

            // The frame holds the grid and becomes this view's only content, replacing whatever an
            // earlier Initialize call built.
            this.Content = CardFrame;
        }

        #endregion
    }
}
