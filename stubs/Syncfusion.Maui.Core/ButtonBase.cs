// Stand-in for Syncfusion.Maui.Core's ButtonBase: the text, font and command properties the buttons share.
using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace Syncfusion.Maui.Core
{
    /// <summary>
    /// Nothing in this stub runs Command or draws Text, and OnButtonPropertyChanged is an empty
    /// hook, whereas Syncfusion's buttons show their text and run their Command when tapped.
    /// </summary>
    public abstract class ButtonBase : Grid
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(ButtonBase), null, propertyChanged: Changed);

        public static readonly BindableProperty FontFamilyProperty =
            BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(ButtonBase), null, propertyChanged: Changed);

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(ButtonBase), 14d, propertyChanged: Changed);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ButtonBase), null);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(ButtonBase), null);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }

        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }

        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }

        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }

        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        static void Changed(BindableObject bindable, object oldValue, object newValue) => ((ButtonBase)bindable).OnButtonPropertyChanged();

        /// <summary>Called when the text or font changes, so the button can show it.</summary>
        protected virtual void OnButtonPropertyChanged()
        {
        }
    }
}
