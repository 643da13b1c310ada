using SchoolApp.Base.Share;
using System.Threading.Tasks;

namespace SchoolApp.Droid.Services
{
    using Android.App;
    using Android.Content;
    using Android.OS;
    using Android.Runtime;
    using Android.Views;
    using Android.Widget;
    using Base;
    using Java.IO;
    using File = Java.IO.File;
    using Uri = Android.Net.Uri;

    public class ShareService : Activity, IShareService
    {
        /// <summary>
        /// Application context captured at construction; StartActivity is called on it rather than
        /// on this Activity instance.
        /// </summary>
        private readonly Context _context;
        public ShareService()
        {
            this._context = Application.Context;
        }
        public Task Share(string title, string message, string filePath)
        {
            // Text after the last dot, lowercased: "/docs/Report.PDF" gives "pdf". A path with no
            // dot yields the whole path, which falls to the default type.
            var mimeTypes = filePath.Substring(filePath.LastIndexOf(".") + 1).ToLower();
            var mimeType = string.Empty;
            switch (mimeTypes)
            {
                case "pdf":
                    mimeType = "application/pdf";
                    break;
                case "png":
                    mimeType = "image/png";
                    break;
                default:
                    mimeType = "application/octetstream";
                    break;
            }
            var intent = new Intent(Intent.ActionSend);
            intent.SetType(mimeType);
            intent.PutExtra(Intent.ExtraStream, Uri.Parse("file://" + filePath));
            intent.PutExtra(Intent.ExtraText, string.Empty);
            intent.PutExtra(Intent.ExtraSubject, message ?? string.Empty);
            var intentChooser = Intent.CreateChooser(intent, title ?? string.Empty);
            intentChooser.SetFlags(ActivityFlags.ClearTop);
            // NewTask is required because the chooser starts from the application context, not
            // from an activity.
            intentChooser.SetFlags(ActivityFlags.NewTask);
            this._context.StartActivity(intentChooser);
            // Completes as soon as the chooser is launched and does not wait for the user's
            // choice.
            return Task.FromResult(true);
        }
    }

}
