// Stand-in for Syncfusion.Maui.ProgressBar's SfCircularProgressBar: a ProgressBar whose Progress runs from
// Minimum to Maximum (0 to 100 unless set).
using Microsoft.Maui.Controls;

namespace Syncfusion.Maui.ProgressBar
{
    public class SfCircularProgressBar : Microsoft.Maui.Controls.ProgressBar
    {
        public static new readonly BindableProperty ProgressProperty =
            BindableProperty.Create(nameof(Progress), typeof(double), typeof(SfCircularProgressBar), 0d, propertyChanged: Update);

        public static readonly BindableProperty MinimumProperty =
            BindableProperty.Create(nameof(Minimum), typeof(double), typeof(SfCircularProgressBar), 0d, propertyChanged: Update);

        public static readonly BindableProperty MaximumProperty =
            BindableProperty.Create(nameof(Maximum), typeof(double), typeof(SfCircularProgressBar), 100d, propertyChanged: Update);

        /// <summary>
        /// AnimationDuration is never read in this stub, so the bar jumps straight to a new
        /// Progress value; Syncfusion's control animates each change over this many milliseconds.
        /// </summary>
        public static readonly BindableProperty AnimationDurationProperty =
            BindableProperty.Create(nameof(AnimationDuration), typeof(double), typeof(SfCircularProgressBar), 1500d);

        public static readonly BindableProperty ProgressFillProperty =
            BindableProperty.Create(nameof(ProgressFill), typeof(Brush), typeof(SfCircularProgressBar), null,
                propertyChanged: (b, o, n) => ((Microsoft.Maui.Controls.ProgressBar)b).ProgressColor = (n as SolidColorBrush)?.Color);

        /// <summary>
        /// ProgressThickness and TrackThickness are stored but never read, because this stub draws
        /// a plain linear ProgressBar; Syncfusion's control draws a ring whose track and progress
        /// are this wide.
        /// </summary>
        public static readonly BindableProperty ProgressThicknessProperty =
            BindableProperty.Create(nameof(ProgressThickness), typeof(double), typeof(SfCircularProgressBar), 5d);

        public static readonly BindableProperty TrackFillProperty =
            BindableProperty.Create(nameof(TrackFill), typeof(Brush), typeof(SfCircularProgressBar), null,
                propertyChanged: (b, o, n) => ((VisualElement)b).Background = (Brush)n);

        public static readonly BindableProperty TrackThicknessProperty =
            BindableProperty.Create(nameof(TrackThickness), typeof(double), typeof(SfCircularProgressBar), 5d);

        public new double Progress { get => (double)GetValue(ProgressProperty); set => SetValue(ProgressProperty, value); }

        public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }

        public double Maximum { get => (double)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }

        public double AnimationDuration { get => (double)GetValue(AnimationDurationProperty); set => SetValue(AnimationDurationProperty, value); }

        public Brush ProgressFill { get => (Brush)GetValue(ProgressFillProperty); set => SetValue(ProgressFillProperty, value); }

        public double ProgressThickness { get => (double)GetValue(ProgressThicknessProperty); set => SetValue(ProgressThicknessProperty, value); }

        public Brush TrackFill { get => (Brush)GetValue(TrackFillProperty); set => SetValue(TrackFillProperty, value); }

        public double TrackThickness { get => (double)GetValue(TrackThicknessProperty); set => SetValue(TrackThicknessProperty, value); }

        static void Update(BindableObject bindable, object oldValue, object newValue)
        {
            var bar = (SfCircularProgressBar)bindable;
            double range = bar.Maximum - bar.Minimum;
            bar.SetValue(Microsoft.Maui.Controls.ProgressBar.ProgressProperty, range <= 0 ? 0 : Math.Clamp((bar.Progress - bar.Minimum) / range, 0, 1));
        }
    }
}
