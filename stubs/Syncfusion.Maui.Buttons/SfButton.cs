// Stand-in for Syncfusion.Maui.Buttons' SfButton: shows its Content (a view or a DataTemplate) or else its
// Text, and a tap raises Clicked and runs Command with CommandParameter.
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.Buttons
{
    [ContentProperty(nameof(Content))]
    public class SfButton : Syncfusion.Maui.Core.ButtonBase
    {
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SfButton), null, propertyChanged: Refresh);

        public static readonly BindableProperty HorizontalTextAlignmentProperty =
            BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(SfButton), TextAlignment.Center, propertyChanged: Refresh);

        public static readonly BindableProperty VerticalTextAlignmentProperty =
            BindableProperty.Create(nameof(VerticalTextAlignment), typeof(TextAlignment), typeof(SfButton), TextAlignment.Center, propertyChanged: Refresh);

        public static readonly BindableProperty ContentProperty =
            BindableProperty.Create(nameof(Content), typeof(object), typeof(SfButton), null, propertyChanged: Refresh);

        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(SfButton), null, propertyChanged: Refresh);

        /// <summary>
        /// CornerRadius, Stroke, StrokeThickness and EnableRippleEffect are stored but never read
        /// in this stub, so no rounded corners, border or ripple ever appear, unlike Syncfusion's
        /// SfButton, which draws all of them.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(SfButton), default(CornerRadius));

        public static readonly BindableProperty StrokeProperty =
            BindableProperty.Create(nameof(Stroke), typeof(Brush), typeof(SfButton), null);

        public static readonly BindableProperty StrokeThicknessProperty =
            BindableProperty.Create(nameof(StrokeThickness), typeof(double), typeof(SfButton), 0d);

        public static readonly BindableProperty EnableRippleEffectProperty =
            BindableProperty.Create(nameof(EnableRippleEffect), typeof(bool), typeof(SfButton), true);

        public event EventHandler<EventArgs> Clicked;

        public SfButton()
        {
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(SendClicked) });
            Refresh();
        }

        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }

        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }

        public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }

        public object Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        public ImageSource ImageSource { get => (ImageSource)GetValue(ImageSourceProperty); set => SetValue(ImageSourceProperty, value); }

        public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }

        public Brush Stroke { get => (Brush)GetValue(StrokeProperty); set => SetValue(StrokeProperty, value); }

        public double StrokeThickness { get => (double)GetValue(StrokeThicknessProperty); set => SetValue(StrokeThicknessProperty, value); }

        public bool EnableRippleEffect { get => (bool)GetValue(EnableRippleEffectProperty); set => SetValue(EnableRippleEffectProperty, value); }

        static void Refresh(BindableObject bindable, object oldValue, object newValue) => ((SfButton)bindable).Refresh();

        protected override void OnButtonPropertyChanged() => Refresh();

        /// <summary>A tap: raises Clicked and runs the command, as long as the button is enabled.</summary>
        void SendClicked()
        {
            if (!IsEnabled)
                return;
            Clicked?.Invoke(this, EventArgs.Empty);
            var command = Command;
            if (command != null && command.CanExecute(CommandParameter))
                command.Execute(CommandParameter);
        }

        void Refresh()
        {
            View view = Content switch
            {
                View content => content,
                DataTemplate template => template.CreateContent() as View,
                _ => null,
            };
            if (view == null)
            {
                var label = new Label
                {
                    Text = Text,
                    TextColor = TextColor,
                    FontFamily = FontFamily,
                    FontSize = FontSize,
                    HorizontalTextAlignment = HorizontalTextAlignment,
                    VerticalTextAlignment = VerticalTextAlignment,
                };
                view = ImageSource == null
                    ? label
                    : new HorizontalStackLayout { Spacing = 4, Children = { new Image { Source = ImageSource }, label } };
            }
            if (Children.Count == 1 && Children[0] == view)
                return;
            Children.Clear();
            Children.Add(view);
        }
    }
}
