// Stand-in for Syncfusion.Maui.Core's SfBadgeView and BadgeSettings: shows its content with the badge text beside it.
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.Core
{
    public enum BadgeType
    {
        None,
        Error,
    }

    public class BadgeSettings : BindableObject
    {
        public static readonly BindableProperty BackgroundProperty =
            BindableProperty.Create(nameof(Background), typeof(Brush), typeof(BadgeSettings), null);

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(BadgeSettings), 12d);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(BadgeSettings), null);

        public static readonly BindableProperty TextPaddingProperty =
            BindableProperty.Create(nameof(TextPadding), typeof(Thickness), typeof(BadgeSettings), default(Thickness));

        /// <summary>
        /// Type is stored but never read in this stub, so Error brings none of the predefined
        /// colours it gives in Syncfusion's SfBadgeView; only the four values ApplySettings copies
        /// have any effect.
        /// </summary>
        public static readonly BindableProperty TypeProperty =
            BindableProperty.Create(nameof(Type), typeof(BadgeType), typeof(BadgeSettings), BadgeType.None);

        public Brush Background { get => (Brush)GetValue(BackgroundProperty); set => SetValue(BackgroundProperty, value); }

        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }

        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }

        public Thickness TextPadding { get => (Thickness)GetValue(TextPaddingProperty); set => SetValue(TextPaddingProperty, value); }

        public BadgeType Type { get => (BadgeType)GetValue(TypeProperty); set => SetValue(TypeProperty, value); }
    }

    public class SfBadgeView : ContentView
    {
        public static readonly BindableProperty BadgeTextProperty =
            BindableProperty.Create(nameof(BadgeText), typeof(string), typeof(SfBadgeView), null,
                propertyChanged: (b, o, n) => ((SfBadgeView)b).badgeLabel.Text = (string)n);

        public static readonly BindableProperty BadgeSettingsProperty =
            BindableProperty.Create(nameof(BadgeSettings), typeof(BadgeSettings), typeof(SfBadgeView), null,
                propertyChanged: (b, o, n) => ((SfBadgeView)b).ApplySettings());

        readonly Label badgeLabel = new Label { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start };

        public SfBadgeView()
        {
            ControlTemplate = new ControlTemplate(() => new Grid { Children = { new ContentPresenter(), badgeLabel } });
        }

        public string BadgeText { get => (string)GetValue(BadgeTextProperty); set => SetValue(BadgeTextProperty, value); }

        public BadgeSettings BadgeSettings { get => (BadgeSettings)GetValue(BadgeSettingsProperty); set => SetValue(BadgeSettingsProperty, value); }

        void ApplySettings()
        {
            var settings = BadgeSettings;
            if (settings == null)
                return;
            badgeLabel.FontSize = settings.FontSize;
            badgeLabel.TextColor = settings.TextColor;
            badgeLabel.Padding = settings.TextPadding;
            badgeLabel.Background = settings.Background;
        }
    }
}
