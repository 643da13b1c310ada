// Stand-in for Syncfusion.Maui.Core's SfTextInputLayout: a container that shows its Hint above the input view it holds.
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.Core
{
    public enum ContainerType
    {
        None,
        Filled,
        Outlined,
    }

    public enum ViewPosition
    {
        Inside,
        Outside,
    }

    /// <summary>
    /// The hint in this stub is a fixed label above the box that never floats into the input on
    /// focus, and ShowHelperText, ContainerType and LeadingViewPosition are stored but unused,
    /// while Syncfusion's SfTextInputLayout floats the hint and draws filled, outlined or bare
    /// containers.
    /// </summary>
    public class SfTextInputLayout : ContentView
    {
        public static readonly BindableProperty HintProperty =
            BindableProperty.Create(nameof(Hint), typeof(string), typeof(SfTextInputLayout), null,
                propertyChanged: (b, o, n) => ((SfTextInputLayout)b).hintLabel.Text = (string)n);

        public static readonly BindableProperty ShowHintProperty =
            BindableProperty.Create(nameof(ShowHint), typeof(bool), typeof(SfTextInputLayout), true,
                propertyChanged: (b, o, n) => ((SfTextInputLayout)b).hintLabel.IsVisible = (bool)n);

        public static readonly BindableProperty ShowHelperTextProperty =
            BindableProperty.Create(nameof(ShowHelperText), typeof(bool), typeof(SfTextInputLayout), true);

        public static readonly BindableProperty ContainerTypeProperty =
            BindableProperty.Create(nameof(ContainerType), typeof(ContainerType), typeof(SfTextInputLayout), ContainerType.Filled);

        public static readonly BindableProperty ContainerBackgroundProperty =
            BindableProperty.Create(nameof(ContainerBackground), typeof(Brush), typeof(SfTextInputLayout), null,
                propertyChanged: (b, o, n) => ((SfTextInputLayout)b).container.Background = (Brush)n);

        public static readonly BindableProperty StrokeProperty =
            BindableProperty.Create(nameof(Stroke), typeof(Color), typeof(SfTextInputLayout), null,
                propertyChanged: (b, o, n) => ((SfTextInputLayout)b).container.Stroke = (Color)n);

        public static readonly BindableProperty InputViewPaddingProperty =
            BindableProperty.Create(nameof(InputViewPadding), typeof(Thickness), typeof(SfTextInputLayout), default(Thickness),
                propertyChanged: (b, o, n) => ((SfTextInputLayout)b).container.Padding = (Thickness)n);

        public static readonly BindableProperty LeadingViewPositionProperty =
            BindableProperty.Create(nameof(LeadingViewPosition), typeof(ViewPosition), typeof(SfTextInputLayout), ViewPosition.Inside);

        readonly Label hintLabel = new Label();
        readonly Border container = new Border { Content = new ContentPresenter() };

        public SfTextInputLayout()
        {
            ControlTemplate = new ControlTemplate(() => new VerticalStackLayout { Children = { hintLabel, container } });
        }

        public string Hint { get => (string)GetValue(HintProperty); set => SetValue(HintProperty, value); }

        public bool ShowHint { get => (bool)GetValue(ShowHintProperty); set => SetValue(ShowHintProperty, value); }

        public bool ShowHelperText { get => (bool)GetValue(ShowHelperTextProperty); set => SetValue(ShowHelperTextProperty, value); }

        public ContainerType ContainerType { get => (ContainerType)GetValue(ContainerTypeProperty); set => SetValue(ContainerTypeProperty, value); }

        public Brush ContainerBackground { get => (Brush)GetValue(ContainerBackgroundProperty); set => SetValue(ContainerBackgroundProperty, value); }

        public Color Stroke { get => (Color)GetValue(StrokeProperty); set => SetValue(StrokeProperty, value); }

        public Thickness InputViewPadding { get => (Thickness)GetValue(InputViewPaddingProperty); set => SetValue(InputViewPaddingProperty, value); }

        public ViewPosition LeadingViewPosition { get => (ViewPosition)GetValue(LeadingViewPositionProperty); set => SetValue(LeadingViewPositionProperty, value); }
    }
}
