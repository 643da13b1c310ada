/*
 * Registered as the Android renderer for every Page drawn with the Material visual, it changes the
 * host activity's keyboard behaviour while a page is on screen. Attaching makes the window resize
 * around the soft keyboard, and detaching makes the keyboard leave the layout unchanged.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Compatibility;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Controls.Compatibility.Platform.Android.AppCompat;

[assembly: ExportRenderer(typeof(Page), typeof(SchoolApp.Platforms.Renderers.BasePageRenderer), new[] { typeof(VisualRendererMarker.Material) })]

namespace SchoolApp.Platforms.Renderers
{
    public class BasePageRenderer : PageRenderer
    {
        public BasePageRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            // The mode belongs to the activity window, so it is only changed when the renderer's
            // context is an Activity; any other context leaves it as is.
            if (Context is Activity activity)
            {
                activity.Window.SetSoftInputMode(SoftInput.AdjustResize);
            }
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();

            if (Context is Activity activity)
            {
                activity.Window.SetSoftInputMode(SoftInput.AdjustNothing);
            }
        }
    }
}
