/*
 * Date picker that adds a bindable integer FontSizeSP and, whenever its Date changes, asks layout
 * to measure the control again.
 */
using Xamarin.Forms;

namespace SchoolApp.Base.Controls
{
    public class CustomDatePicker : DatePicker
    {
        public static readonly BindableProperty FontSizeSPProperty =
            BindableProperty.Create("FontSizeSP", typeof(int), typeof(CustomLabel));

        public int FontSizeSP
        {
            get { return (int)GetValue(FontSizeSPProperty); }
            set { SetValue(FontSizeSPProperty, value); }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == DateProperty.PropertyName)
            {
                // New date text can need a different width, so the cached size is discarded.
                InvalidateMeasure();
            }
        }
    }
}
