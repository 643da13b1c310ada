// Stand-in for Syncfusion.Maui.Inputs' SfRating and RatingSettings: a row of ItemCount stars; a tap on a star
// sets Value to its place.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.Inputs
{
    public class RatingSettings : BindableObject
    {
        public static readonly BindableProperty RatedFillProperty =
            BindableProperty.Create(nameof(RatedFill), typeof(Brush), typeof(RatingSettings), null);

        public Brush RatedFill { get => (Brush)GetValue(RatedFillProperty); set => SetValue(RatedFillProperty, value); }
    }

    public class SfRating : ContentView
    {
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(double), typeof(SfRating), 0d, BindingMode.TwoWay, propertyChanged: Refresh);

        public static readonly BindableProperty ItemCountProperty =
            BindableProperty.Create(nameof(ItemCount), typeof(int), typeof(SfRating), 5, propertyChanged: Refresh);

        public static readonly BindableProperty ItemSizeProperty =
            BindableProperty.Create(nameof(ItemSize), typeof(double), typeof(SfRating), 20d, propertyChanged: Refresh);

        public static readonly BindableProperty RatingSettingsProperty =
            BindableProperty.Create(nameof(RatingSettings), typeof(RatingSettings), typeof(SfRating), null, propertyChanged: Refresh);

        public SfRating()
        {
            Refresh();
        }

        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        public int ItemCount { get => (int)GetValue(ItemCountProperty); set => SetValue(ItemCountProperty, value); }

        public double ItemSize { get => (double)GetValue(ItemSizeProperty); set => SetValue(ItemSizeProperty, value); }

        public RatingSettings RatingSettings { get => (RatingSettings)GetValue(RatingSettingsProperty); set => SetValue(RatingSettingsProperty, value); }

        static void Refresh(BindableObject bindable, object oldValue, object newValue) => ((SfRating)bindable).Refresh();

        void Refresh()
        {
            var row = new HorizontalStackLayout();
            // RatedFill is read only on a rebuild, so changing it on the same settings object
            // leaves the stars as they are, unlike the library control, which redraws them.
            var rated = (RatingSettings?.RatedFill as SolidColorBrush)?.Color;
            for (int i = 1; i <= ItemCount; i++)
            {
                int place = i;
                // Stars are text characters, and a star counts as rated only when its place is at
                // most Value. A value of 2.5 therefore shows two rated stars, with no part-filled
                // star as the library control can draw.
                var star = new Label { Text = place <= Value ? "★" : "☆", FontSize = ItemSize, TextColor = place <= Value ? rated : null };
                star.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Value = place) });
                row.Children.Add(star);
            }
            Content = row;
        }
    }
}
