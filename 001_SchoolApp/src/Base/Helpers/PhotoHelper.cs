/*
 * Wraps the media plugin's gallery and camera pickers for callers that supply an async callback to
 * receive the resulting files. Each public method initializes the plugin and checks device
 * support. It then either picks through SelectPhotosProcess or captures one photo, and awaits the
 * callback only when a file came back. Overloads taking a BasePageModel run inside a BusyHelper
 * and alert through the page, while the others alert through UserDialogs. Permission failures are
 * tracked and shown to the user; any other exception, including one thrown by the callback, is
 * only tracked and then swallowed.
 */
using Microsoft.AppCenter.Crashes;
using Plugin.Media;
using Plugin.Media.Abstractions;
using SchoolApp.Base.ViewModels;
using SchoolApp.Resx;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;

namespace SchoolApp.Base.Helpers
{
    public static class PhotoHelper
    {
        /// <summary>
        /// Picking nothing ends quietly without calling action. The BusyHelper is disposed on every
        /// exit path, including the early returns and caught exceptions.
        /// </summary>
        public static async Task SelectPhotos(BasePageModel page, Func<List<MediaFile>, Task> action, bool multiple = true)
        {
            using (var busy = new BusyHelper(page, ResourceStrings.Loading))
            {
                try
                {
                    // The support check below runs only after initialization has completed.
                    await CrossMedia.Current.Initialize();

                    if (!CrossMedia.Current.IsPickPhotoSupported)
                    {
                        await page.DisplayAlert(
                            ResourceStrings.PhotoIsNotSupported, 
                            ":( " + ResourceStrings.NotGrantedRights,
                            ResourceStrings.OK);
                        return;
                    }

                    await SelectPhotosProcess(action, multiple);
                }
                catch (MediaPermissionException ex)
                {
                    // The error is tracked before the alert is shown, so it is recorded even if
                    // showing the alert throws.
                    Crashes.TrackError(ex);
                    await page.DisplayAlert(":( " + ResourceStrings.NotGrantedRights, ex.Message, ResourceStrings.OK);
                    return;
                }
                catch (Exception ex)
                {
                    // Any other failure, including one raised by action, is recorded and not
                    // rethrown, so the caller sees a normal completion.
                    Crashes.TrackError(ex);
                }
            }
        }

        /// <summary>
        /// Follows the same flow as the page overload but without a busy scope. Alerts go through
        /// UserDialogs, whose AlertAsync takes the message before the title, which is why the
        /// arguments appear in a different order.
        /// </summary>
        public static async Task SelectPhotos(Func<List<MediaFile>, Task> action, bool multiple = true)
        {
            try
            {
                await CrossMedia.Current.Initialize();

                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await UserDialogs.Instance.AlertAsync(":( " + ResourceStrings.NotGrantedRights,
                        ResourceStrings.PhotoIsNotSupported, ResourceStrings.OK);

                    return;
                }

                await SelectPhotosProcess(action, multiple);
            }
            catch (MediaPermissionException ex)
            {
                Crashes.TrackError(ex);
                await UserDialogs.Instance.AlertAsync(ex.Message, ":( " + ResourceStrings.NotGrantedRights, ResourceStrings.OK);
                return;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public static async Task TakePhoto(BasePageModel page, Func<MediaFile, Task> action)
        {
            using (var busy = new BusyHelper(page, ResourceStrings.Loading))
            {
                try
                {
                    await CrossMedia.Current.Initialize();

                    // This inner try handles capture failures and reports permission errors, so
                    // the outer catch only sees failures from Initialize.
                    try
                    {
                        if (!CrossMedia.Current.IsTakePhotoSupported)
                        {
                            await page.DisplayAlert(ResourceStrings.PhotoIsNotSupported, 
                                ":( " + ResourceStrings.NotGrantedRights, ResourceStrings.OK);
                            return;
                        }

                        // Asks for a large photo at quality 60; the overload without a page leaves
                        // compression at the plugin's default.
                        var options = new StoreCameraMediaOptions()
                        {
                            PhotoSize = PhotoSize.Large,
                            CompressionQuality = 60
                        };

                        var mediaFile = await CrossMedia.Current.TakePhotoAsync(options);

                        // A null file means no photo was taken, so action is skipped.
                        if (mediaFile == null)
                            return;

                        await action(mediaFile);
                    }
                    catch (MediaPermissionException ex)
                    {
                        Crashes.TrackError(ex);
                        await page.DisplayAlert(":( " + ResourceStrings.NotGrantedRights, ex.Message, ResourceStrings.OK);
                        return;
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            }
        }

        /// <summary>
        /// Camera counterpart without a page: there is no busy scope, alerts go through
        /// UserDialogs, and the options set no CompressionQuality.
        /// </summary>
        public static async Task TakePhoto(Func<MediaFile, Task> action)
        {
            try
            {
                await CrossMedia.Current.Initialize();

                try
                {
                    if (!CrossMedia.Current.IsTakePhotoSupported)
                    {
                        await UserDialogs.Instance.AlertAsync(":( " + ResourceStrings.NotGrantedRights, 
                            ResourceStrings.PhotoIsNotSupported, ResourceStrings.OK);
                        return;
                    }

                    var options = new StoreCameraMediaOptions()
                    {
                        PhotoSize = PhotoSize.Large
                    };

                    var mediaFile = await CrossMedia.Current.TakePhotoAsync(options);

                    if (mediaFile == null)
                        return;

                    await action(mediaFile);
                }
                catch (MediaPermissionException ex)
                {
                    Crashes.TrackError(ex);
                    await UserDialogs.Instance.AlertAsync(ex.Message, ":( " + ResourceStrings.NotGrantedRights, ResourceStrings.OK);
                    return;
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }


        /// <summary>
        /// Both SelectPhotos overloads call this after their support check. Picked images use
        /// MaxWidthHeight sizing capped at 3000 and quality 60. The callback always receives a
        /// list, so single and multiple picks share one signature.
        /// </summary>
        private static async Task SelectPhotosProcess(Func<List<MediaFile>, Task> action, bool multiple)
        {
            var options = new PickMediaOptions
            {
                PhotoSize = PhotoSize.MaxWidthHeight,
                CompressionQuality = 60,
                MaxWidthHeight = 3000
            };

            if (multiple)
            {
                var multiOptions = new MultiPickerOptions();

                var mediaFiles = await CrossMedia.Current.PickPhotosAsync(options, multiOptions);

                // A null or empty result skips action entirely.
                if (mediaFiles == null || mediaFiles.Count == 0)
                    return;

                await action(mediaFiles);
            }
            else
            {
                var mediaFile = await CrossMedia.Current.PickPhotoAsync(options);

                if (mediaFile == null)
                    return;

                // Wraps the single file in a one-element list, so action sees the same shape as it
                // does for a multi-pick.
                await action(new List<MediaFile> { mediaFile });
            }
        }
    }
}
