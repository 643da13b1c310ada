
/*
 * Extends Label with a bindable integer Lines property, defaulting to 0 and bound one-way, stored
 * through the bindable-property system.
 */
namespace SchoolApp.Base.Controls
{
    public class CustomMultiLineLabel : Label
    {
        public static readonly BindableProperty LinesProperty =
        BindableProperty.Create(nameof(Lines), typeof(int), typeof(CustomMultiLineLabel), 0, BindingMode.OneWay);

        public int Lines
        {
            get => (int)GetValue(LinesProperty);
            set => SetValue(LinesProperty, value);
        }
    }
}
