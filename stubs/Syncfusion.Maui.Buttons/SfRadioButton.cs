// Stand-in for Syncfusion.Maui.Buttons' SfRadioButton and SfRadioGroupKey: a RadioButton whose group is
// the one SfRadioGroupKey instance the buttons share.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.Buttons
{
    public class SfRadioGroupKey
    {
        internal string Name { get; } = Guid.NewGuid().ToString("N");
    }

    public class SfRadioButton : RadioButton
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SfRadioButton), null,
                propertyChanged: (b, o, n) => ((RadioButton)b).Content = n);

        public static readonly BindableProperty GroupKeyProperty =
            BindableProperty.Create(nameof(GroupKey), typeof(SfRadioGroupKey), typeof(SfRadioButton), null,
                propertyChanged: (b, o, n) => ((RadioButton)b).GroupName = (n as SfRadioGroupKey)?.Name);

        public static readonly BindableProperty CheckedColorProperty =
            BindableProperty.Create(nameof(CheckedColor), typeof(Color), typeof(SfRadioButton), null);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }

        public SfRadioGroupKey GroupKey { get => (SfRadioGroupKey)GetValue(GroupKeyProperty); set => SetValue(GroupKeyProperty, value); }

        /// <summary>
        /// CheckedColor is stored but never applied in this stub, whereas Syncfusion's
        /// SfRadioButton paints its checked mark with it.
        /// </summary>
        public Color CheckedColor { get => (Color)GetValue(CheckedColorProperty); set => SetValue(CheckedColorProperty, value); }
    }
}
