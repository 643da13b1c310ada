/*
 * Internal label subtype that adds a bindable Lines count, defaulting to 0, beside the inherited
 * FontSizeSP.
 */
using Xamarin.Forms;

namespace SchoolApp.Base.Controls
{
    class CustomMultiLineLabel : CustomLabel
    {
        public static readonly BindableProperty LinesProperty =
            BindableProperty.Create("Lines", typeof(int), typeof(CustomMultiLineLabel), 0);

        public int Lines
        {
            get { return (int)GetValue(LinesProperty); }
            set { SetValue(LinesProperty, value); }
        }
    }
}
