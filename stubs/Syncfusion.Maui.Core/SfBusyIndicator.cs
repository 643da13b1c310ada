// Stand-in for Syncfusion.Maui.Core's SfBusyIndicator: an ActivityIndicator that runs while IsRunning is set.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.Core
{
    public enum AnimationType
    {
        Cupertino,
        HorizontalPulsingBox,
        SingleCircle,
    }

    /// <summary>
    /// AnimationType, SizeFactor and TextColor are stored but never used in this stub, which always
    /// shows the platform spinner, whereas Syncfusion's indicator changes its animation and size
    /// with them.
    /// </summary>
    public class SfBusyIndicator : ActivityIndicator
    {
        public static readonly BindableProperty AnimationTypeProperty =
            BindableProperty.Create(nameof(AnimationType), typeof(AnimationType), typeof(SfBusyIndicator), AnimationType.Cupertino);

        public static readonly BindableProperty IndicatorColorProperty =
            BindableProperty.Create(nameof(IndicatorColor), typeof(Color), typeof(SfBusyIndicator), null,
                propertyChanged: (b, o, n) => ((ActivityIndicator)b).Color = (Color)n);

        public static readonly BindableProperty SizeFactorProperty =
            BindableProperty.Create(nameof(SizeFactor), typeof(double), typeof(SfBusyIndicator), 0.5);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SfBusyIndicator), null);

        public AnimationType AnimationType
        {
            get => (AnimationType)GetValue(AnimationTypeProperty);
            set => SetValue(AnimationTypeProperty, value);
        }

        public Color IndicatorColor
        {
            get => (Color)GetValue(IndicatorColorProperty);
            set => SetValue(IndicatorColorProperty, value);
        }

        public double SizeFactor
        {
            get => (double)GetValue(SizeFactorProperty);
            set => SetValue(SizeFactorProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }
    }
}
