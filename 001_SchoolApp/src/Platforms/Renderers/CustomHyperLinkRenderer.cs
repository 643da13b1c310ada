/*
 * Android renderer for CustomHyperLinkLabel that replaces the default label view with its own
 * TextView, in which web addresses, e-mail addresses, phone numbers and map addresses become
 * tappable links. The TextView takes the element's text, colour and font size, and it takes the
 * typeface of the view the base renderer created. Later Text changes are copied onto it, and a
 * long press copies the label's text to the clipboard.
 */
using System.ComponentModel;
using SchoolApp.Base.Controls;
using SchoolApp.Resx;
using Java.Lang;
using Microsoft.Maui.Controls.Compatibility;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Controls.Platform;
using Android.Content;
using Android.Runtime;
using Android.Text.Util;
using Android.Util;
using Android.Views;
using Android.Widget;

[assembly: ExportRenderer(typeof(CustomHyperLinkLabel), typeof(SchoolApp.Platforms.Renderers.CustomHyperLinkRenderer))]

namespace SchoolApp.Platforms.Renderers
{
    public class CustomHyperLinkRenderer : LabelRenderer
    {
        public CustomHyperLinkRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Microsoft.Maui.Controls.Label> e)
        {
            base.OnElementChanged(e);
            var element = (CustomHyperLinkLabel)this.Element;
            if (element == null)
                return;
            // The base call has already created a native view, and CreateTextView reads that
            // view's typeface before it is swapped for the linkified TextView.
            TextView hyperLinkTextView = this.CreateTextView(element);
            this.SetNativeControl(hyperLinkTextView);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            var element = (CustomHyperLinkLabel)this.Element;
            if (element == null)
                return;
            if (this.Control == null)
            {
                TextView hyperLinkTextView = this.CreateTextView(element);
                this.SetNativeControl(hyperLinkTextView);
            }
            else
            {
                // Only Text changes are applied here, and blank or whitespace-only text is
                // skipped, so the previous text stays on screen.
                if (!(e.PropertyName == Microsoft.Maui.Controls.Label.TextProperty.PropertyName) || this.Element == null || string.IsNullOrWhiteSpace(this.Element.Text))
                    return;
                this.Control.Text = element.Text;
            }
        }

        private TextView CreateTextView(CustomHyperLinkLabel view)
        {
            // A value of -2 means wrap-content in both directions, so the view sizes itself to its
            // text.
            TextView textView = new TextView(this.Context)
            {
                LayoutParameters = new ViewGroup.LayoutParams(-2, -2)
            };

            textView.SetTextColor(Microsoft.Maui.Controls.Compatibility.Platform.Android.ColorExtensions.ToAndroid(view.TextColor));
            textView.AutoLinkMask = MatchOptions.WebUrls | MatchOptions.EmailAddresses | MatchOptions.PhoneNumbers | MatchOptions.MapAddresses;
            textView.Text = view.Text;
            textView.Typeface = this.Control.Typeface;
            textView.SetTextSize(ComplexUnitType.Dip, (float)view.FontSize);
            textView.LongClickable = true;
            
            // view.Text is read at the moment of the press, so the label's current text is copied,
            // and the toast shows only if the clipboard service was found.
            textView.LongClick += (sender, args) =>
            {
                var clipboard = (ClipboardManager)this.Context.GetSystemService(Context.ClipboardService);
                var clip = ClipData.NewPlainText("CopiedText", view.Text);
                if (clipboard != null)
                {
                    clipboard.PrimaryClip = clip;
                    Toast.MakeText(Context, ResourceStrings.CopiedToClipboard, ToastLength.Short).Show();
                }
            };
            return textView;
        }
    }
}
