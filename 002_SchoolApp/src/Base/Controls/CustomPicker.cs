
/*
 * Picker that adds a bindable integer FontSizeSP, read and written through GetValue and SetValue,
 * defaulting to 0.
 */
namespace SchoolApp.Base.Controls
{
    public class CustomPicker : Picker
    {
        public static readonly BindableProperty FontSizeSPProperty =
            BindableProperty.Create("FontSizeSP", typeof(int), typeof(CustomLabel));

        public int FontSizeSP
        {
            get { return (int)GetValue(FontSizeSPProperty); }
            set { SetValue(FontSizeSPProperty, value); }
        }
    }
}
