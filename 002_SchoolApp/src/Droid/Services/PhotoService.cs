/*
 * Writes byte arrays to shared external storage, putting pictures in the public DCIM directory and
 * other files in Downloads. After a picture is written, a media-scanner broadcast asks Android to
 * index it so it appears in the gallery. Any exception is reported to App Center Crashes instead
 * of thrown, so callers get no failure signal.
 */
using System;
using System.IO;
using Android.Content;
using Android.Net;
using Android.OS;
using SchoolApp.Base.Helpers;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Environment = Android.OS.Environment;

namespace SchoolApp.Droid.Services
{
    public class PhotoService : IPhotoService
    {
        public PhotoService()
        {
        }

        public void SavePicture(string filename, byte[] imageData)
        {
            var pictures = Environment.GetExternalStoragePublicDirectory(Environment.DirectoryDcim).AbsolutePath;
            var filePath = Path.Combine(pictures, filename);

            try {
                // Overwrites any existing file with the same name.
                File.WriteAllBytes(filePath, imageData);

                //make it available in the gallery
                var mediaScanIntent = new Intent(Intent.ActionMediaScannerScanFile);
                // The scan request points at the exact path just written, as a file URI.
                var contentUri = Android.Net.Uri.FromFile(new Java.IO.File(filePath));
                mediaScanIntent.SetData(contentUri);
                Forms.Context.SendBroadcast(mediaScanIntent);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public void SaveFile(string filename, byte[] fileData)
        {
            var pictures = Environment.GetExternalStoragePublicDirectory(Environment.DirectoryDownloads).AbsolutePath;
            var filePath = Path.Combine(pictures, filename);

            try {
                // No media-scan broadcast is sent here, unlike SavePicture.
                File.WriteAllBytes(filePath, fileData);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
