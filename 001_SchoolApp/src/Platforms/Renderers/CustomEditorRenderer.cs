/*
 * Android renderer for CustomEditor under the Material visual that adds one step each time the
 * view is attached to a window.
 */
using Android.Content;
using Android.Views.InputMethods;
using Microsoft.Maui.Controls.Compatibility;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using SchoolApp.Base.Controls;
using AImage = Android.Graphics.Drawables.BitmapDrawable;

[assembly: ExportRenderer(typeof(CustomEditor), typeof(SchoolApp.Platforms.Renderers.CustomEditorRenderer), new[] { typeof(VisualRendererMarker.Material) })]
namespace SchoolApp.Platforms.Renderers
{
    public class CustomEditorRenderer : EditorRenderer
    {
        public CustomEditorRenderer(Context context) : base(context)
        { }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            // Disabling and then re-enabling the native EditText means it ends every attach in the
            // enabled state.
            EditText.Enabled = false;
            EditText.Enabled = true;
        }
    }
}
