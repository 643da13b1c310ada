/*
 * Android renderer for DatePicker under the Material visual that removes the native control's
 * background and sets every margin and padding to zero, so the picker's text sits flush with its
 * bounds.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Microsoft.Maui.Controls.Compatibility;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Controls.Platform;
using AView = Android.Views.View;
using KColor = SchoolApp.Resx.Colors;
using MDatePicker = Microsoft.Maui.Controls.DatePicker;

[assembly: ExportRenderer(typeof(MDatePicker), typeof(SchoolApp.Platforms.Renderers.CustomDatePickerRenderer), new[] { typeof(VisualRendererMarker.Material) })]

namespace SchoolApp.Platforms.Renderers
{
    public class CustomDatePickerRenderer : DatePickerRenderer
    {
        public CustomDatePickerRenderer(Context context) : base(context)
        { }

        protected override void OnElementChanged(ElementChangedEventArgs<MDatePicker> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.Background = null;
                // Copies the control's current layout parameters into margin-aware ones, zeroes
                // all four margins, and assigns that same object to both the renderer view and the
                // native control.
                ViewGroup.MarginLayoutParams layoutParams = new ViewGroup.MarginLayoutParams(Control.LayoutParameters);
                layoutParams.SetMargins(0, 0, 0, 0);
                LayoutParameters = layoutParams;
                Control.LayoutParameters = layoutParams;

                Control.SetPadding(0, 0, 0, 0);
                SetPadding(0, 0, 0, 0);
            }
        }
    }
}
