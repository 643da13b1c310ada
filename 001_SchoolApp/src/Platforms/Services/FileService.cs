/*
 * Saves a byte array to the device's public Downloads folder and chooses how to store it by
 * Android version. Before Android 10 the file is written directly under external storage,
 * replacing any file with the same name, and documents, videos and audio are then announced to the
 * media scanner. From Android 10 on, an entry is inserted into the MediaStore Downloads collection
 * and the bytes are written through the content resolver. Failures are reported to Sentry and
 * returned as false instead of being thrown.
 */
using System;
using System.IO;
using Android.Annotation;
using Android.Content;
using Android.OS;
using Android.Provider;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using SchoolApp.Base.Helpers;
using SchoolApp.Shared.Helpers;
using AndroidContentResolver = Android.Content.ContentResolver;
using AndroidContext = Android.Content.Context;
using AndroidUri = Android.Net.Uri;
using JavaFile = Java.IO.File;
using MimeTypeMap = Android.Webkit.MimeTypeMap;

namespace SchoolApp.Platforms.Services
{
    public class FileService : IFileService
    {
        public void ClearWebViewCache()
        {
        }

        public bool SaveFile(byte[] fileData, string filePath, string filename, string contentType, FileStorageType fileType)
        {
            // Android 10 is API level 29, so a device on Android 9 reports major version 9 and
            // takes the direct-file route.
            if (DeviceInfo.Version.Major < 10)
            {
                return WriteAPI28AndBelow(fileData, filename, contentType, fileType);
            }
            else
            {
                return WriteAPI29AndAbove(fileData, filename, contentType);
            }
        }

        [TargetApi(Value = (int)Android.OS.BuildVersionCodes.P)]
        private bool WriteAPI28AndBelow(byte[] fileData, string filename, string contentType, FileStorageType fileType)
        {            
            var filePath = System.IO.Path.Combine(System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, Android.OS.Environment.DirectoryDownloads), filename);

            var fileInfo = new FileInfo(filePath);
            if (fileInfo.Exists)
            {
                try
                {
                    // Any existing file is removed first, and if the removal fails the save stops
                    // and returns false without writing.
                    fileInfo.Delete();
                }
                catch (Exception ex)
                {
                    Sentry.SentrySdk.CaptureException(ex);
                    return false;
                }
            }

            try
            {
                File.WriteAllBytes(filePath, fileData);
            }
            catch (Exception ex)
            {
                Sentry.SentrySdk.CaptureException(ex);
                return false;
            }

            // Only these three storage types trigger a scan; a failed scan is reported, but the
            // method still returns true because the file is already written.
            if (fileType == FileStorageType.Document || fileType == FileStorageType.Video || fileType == FileStorageType.Audio)
            {
                try
                {
                    var mediaScannerIntent = new Intent("android.intent.action.MEDIA_SCANNER_SCAN_FILE");
                    var uri = AndroidUri.FromFile(new JavaFile(filePath));
                    mediaScannerIntent.SetData(uri);
                    Platform.CurrentActivity.SendBroadcast(mediaScannerIntent);
                }
                catch (Exception ex)
                {
                    Sentry.SentrySdk.CaptureException(ex);
                }
            }

            return true;
        }

        private bool WriteAPI29AndAbove(byte[] fileData, string filename, string contentType)
        {
            int filesize = fileData.Length;
            
            ContentValues contentValues = new ContentValues();
            AndroidContentResolver contentResolver = Platform.CurrentActivity.ContentResolver;
            contentValues.Put(MediaStore.IMediaColumns.Title, filename);
            contentValues.Put(MediaStore.IMediaColumns.MimeType, contentType);
            contentValues.Put(MediaStore.IMediaColumns.Size, filesize);
            contentValues.Put(MediaStore.IMediaColumns.DisplayName, filename);

            try
            {
                // Insert creates the Downloads entry and returns its content URI, and an exception
                // from inserting, opening or writing makes the method return false.
                var uri = contentResolver.Insert(Android.Provider.MediaStore.Downloads.ExternalContentUri, contentValues);
                using (var stream = contentResolver.OpenOutputStream(uri))
                {
                    stream.Write(fileData);
                }
            }
            catch (Exception ex)
            {
                Sentry.SentrySdk.CaptureException(ex);
                return false;
            }
            
            return true;
        }
    }
}
