/*
 * Builds a library resource card entirely in code: a white rounded border holds a grid with a
 * colour stripe, a rounded cover image and a text column. Every inner control binds to the view's
 * own bindable properties with source set to the view itself, so a list template sets Color,
 * ImageSource, Name and the rest on the view and the inner controls follow, instead of reading the
 * binding context themselves. DetailsContent is the one slot for extra views; its change handler
 * moves each new view into a holder below the author line.
 */
using System.Windows.Input;
using Microsoft.Maui.Controls.Shapes;

namespace SchoolApp.Pages.Library.Views
{
    /// <summary>
    /// One library resource in a list: a status colour stripe, the cover image, the name and author,
    /// and below them the DetailsContent each template gives. A tap runs OpenCommand.
    /// </summary>
    public class ResourceInfoView : ContentView
    {
        /// <summary>
        /// Hex string that HexColorConverter turns into the stripe colour; null or empty leaves the
        /// stripe transparent.
        /// </summary>
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(string), typeof(ResourceInfoView), null);
        /// <summary>
        /// -1 is the MAUI value for no size request, so until a template sets ItemHeight or
        /// ItemWidth the cover takes its size from the image and the layout.
        /// </summary>
        public static readonly BindableProperty ItemHeightProperty = BindableProperty.Create(nameof(ItemHeight), typeof(double), typeof(ResourceInfoView), -1d);
        public static readonly BindableProperty ItemWidthProperty = BindableProperty.Create(nameof(ItemWidth), typeof(double), typeof(ResourceInfoView), -1d);
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(nameof(ImageSource), typeof(string), typeof(ResourceInfoView), null);
        public static readonly BindableProperty NameProperty = BindableProperty.Create(nameof(Name), typeof(string), typeof(ResourceInfoView), null);
        public static readonly BindableProperty AuthorProperty = BindableProperty.Create(nameof(Author), typeof(string), typeof(ResourceInfoView), null);
        public static readonly BindableProperty OpenCommandProperty = BindableProperty.Create(nameof(OpenCommand), typeof(ICommand), typeof(ResourceInfoView), null);
        /// <summary>
        /// Defaults to 1, fully opaque; the constructor binds the view's Opacity to it.
        /// </summary>
        public static readonly BindableProperty CustomOpacityProperty = BindableProperty.Create(nameof(CustomOpacity), typeof(double), typeof(ResourceInfoView), 1d);
        /// <summary>
        /// The handler hands each new view straight to _details, so the slot shows whatever was set
        /// last and null empties it; with the default null nothing runs until a template sets a
        /// view.
        /// </summary>
        public static readonly BindableProperty DetailsContentProperty = BindableProperty.Create(nameof(DetailsContent), typeof(View), typeof(ResourceInfoView), null,
            propertyChanged: (b, o, n) => ((ResourceInfoView)b)._details.Content = (View)n);

        /// <summary>
        /// Created by a field initializer, so it exists before any DetailsContent change can reach
        /// the handler; the constructor also places it in the text column under the author.
        /// </summary>
        private readonly ContentView _details = new ContentView();

        public ResourceInfoView()
        {
            var stripe = new BoxView { WidthRequest = 4, VerticalOptions = LayoutOptions.Fill };
            // Source this makes the binding read the view's own Color property, not the item in
            // the binding context.
            stripe.SetBinding(BoxView.ColorProperty, new Binding(nameof(Color), source: this, converter: new HexColorConverter()));

            var image = new Image { Aspect = Aspect.AspectFill };
            image.SetBinding(Image.SourceProperty, new Binding(nameof(ImageSource), source: this));
            var cover = new Border { StrokeThickness = 0, Padding = 0, StrokeShape = new RoundRectangle { CornerRadius = 8 }, Content = image };
            // The cover frame follows ItemHeight and ItemWidth; e.g. 80 and 60 give an 80-high,
            // 60-wide rounded frame that AspectFill crops the image to fill.
            cover.SetBinding(HeightRequestProperty, new Binding(nameof(ItemHeight), source: this));
            cover.SetBinding(WidthRequestProperty, new Binding(nameof(ItemWidth), source: this));

            var name = new Label { FontSize = 16, FontFamily = "MediumFontFamily", TextColor = Microsoft.Maui.Graphics.Color.FromArgb("#1D1D1D"), LineBreakMode = LineBreakMode.WordWrap, Margin = new Thickness(16, 0, 0, 0) };
            name.SetBinding(Label.TextProperty, new Binding(nameof(Name), source: this));
            // Tail truncation keeps the author on one line, while the name above wraps onto as
            // many lines as it needs.
            var author = new Label { FontSize = 14, TextColor = Microsoft.Maui.Graphics.Color.FromArgb("#585858"), LineBreakMode = LineBreakMode.TailTruncation, Margin = new Thickness(16, 0, 0, 0) };
            author.SetBinding(Label.TextProperty, new Binding(nameof(Author), source: this));

            var info = new VerticalStackLayout { Spacing = 4, Children = { name, author, _details } };

            // The stripe and cover take their own widths and the star column gets the rest; in a
            // 300-wide grid with a 60-wide cover: 300 - 8 right padding - 4 stripe - 8 - 60 cover
            // - 8 = 212 for the text.
            var grid = new Grid
            {
                ColumnDefinitions = { new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Star) },
                ColumnSpacing = 8,
                Padding = new Thickness(0, 0, 8, 0)
            };
            grid.Add(stripe, 0, 0);
            grid.Add(cover, 1, 0);
            grid.Add(info, 2, 0);

            Content = new Border
            {
                BackgroundColor = Colors.White,
                StrokeThickness = 0,
                StrokeShape = new RoundRectangle { CornerRadius = 8 },
                Margin = new Thickness(8, 4),
                Content = grid
            };
            // Opacity follows CustomOpacity, so a template can dim the whole card through a
            // bindable property.
            this.SetBinding(OpacityProperty, new Binding(nameof(CustomOpacity), source: this));

            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                // Runs only when a command is set and CanExecute(null) returns true; Execute also
                // gets null, so the tap passes no item to the command.
                if (OpenCommand?.CanExecute(null) == true)
                    OpenCommand.Execute(null);
            };
            GestureRecognizers.Add(tap);
        }

        /// <summary>Status colour as a hex string (LibraryResourceInfoBase.Color).</summary>
        public string Color
        {
            get => (string)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public double ItemHeight
        {
            get => (double)GetValue(ItemHeightProperty);
            set => SetValue(ItemHeightProperty, value);
        }

        public double ItemWidth
        {
            get => (double)GetValue(ItemWidthProperty);
            set => SetValue(ItemWidthProperty, value);
        }

        public string ImageSource
        {
            get => (string)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        public string Name
        {
            get => (string)GetValue(NameProperty);
            set => SetValue(NameProperty, value);
        }

        public string Author
        {
            get => (string)GetValue(AuthorProperty);
            set => SetValue(AuthorProperty, value);
        }

        public ICommand OpenCommand
        {
            get => (ICommand)GetValue(OpenCommandProperty);
            set => SetValue(OpenCommandProperty, value);
        }

        public double CustomOpacity
        {
            get => (double)GetValue(CustomOpacityProperty);
            set => SetValue(CustomOpacityProperty, value);
        }

        public View DetailsContent
        {
            get => (View)GetValue(DetailsContentProperty);
            set => SetValue(DetailsContentProperty, value);
        }

        private class HexColorConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Anything that is not a non-empty string gives Transparent instead of reaching
                // the parser; a string such as "#RRGGBB" goes through Color.FromArgb.
                return value is string hex && !string.IsNullOrEmpty(hex) ? Microsoft.Maui.Graphics.Color.FromArgb(hex) : Colors.Transparent;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // The stripe binding only carries Color into the BoxView, so this direction is
                // never asked for.
                throw new NotImplementedException();
            }
        }
    }
}
