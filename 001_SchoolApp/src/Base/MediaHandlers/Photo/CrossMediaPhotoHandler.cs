/*
 * Implements IPhotoHandler on the CrossMedia plugin. Each public method initializes the plugin,
 * checks that picking or taking photos is supported, and passes the result to the caller's
 * callback as PhotoModel objects. Each PhotoModel holds the file path and an orientation-corrected
 * stream. The page overloads keep a BusyHelper alive for the whole operation and alert through the
 * page, while the others alert through UserDialogs. Permission failures are sent to Sentry and
 * shown to the user. Any other exception, including one thrown by the callback, is only sent to
 * Sentry and swallowed. Cancelled or empty picks return without calling the callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Plugin.Media;
using Plugin.Media.Abstractions;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.ViewModels;
using SchoolApp.Resx;
using Sentry;

namespace SchoolApp.Base.MediaHandlers.Photo
{
    public class CrossMediaPhotoHandler : IPhotoHandler
    {
        public async Task SelectPhoto(BasePageModel page, Func<List<PhotoModel>, Task> action, bool multiple = true)
        {
            // The BusyHelper is disposed only when the using block ends, so it spans the alert or
            // the whole callback.
            using (new BusyHelper(page, ResourceStrings.Loading))
            {
                try
                {
                    await CrossMedia.Current.Initialize();

                    if (!CrossMedia.Current.IsPickPhotoSupported)
                    {
                        await page.DisplayAlert(ResourceStrings.PhotoIsNotSupported, ":( " + ResourceStrings.NotGrantedRights, ResourceStrings.OK);
                        return;
                    }

                    await SelectPhotosProcess(action, multiple);
                }
                catch (MediaPermissionException e)
                {
                    SentrySdk.CaptureException(e);
                    await page.DisplayAlert(":( " + ResourceStrings.NotGrantedRights, e.Message, ResourceStrings.OK);
                    return;
                }
                catch (Exception e)
                {
                    // Other failures, including those raised inside action, are reported but not
                    // rethrown, so the caller sees normal completion.
                    SentrySdk.CaptureException(e);
                }
            }
        }

        public async Task SelectPhoto(Func<List<PhotoModel>, Task> action, bool multiple = true)
        {
            try
            {
                await CrossMedia.Current.Initialize();

                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    // UserDialogs AlertAsync takes the message first and the title second, so
                    // PhotoIsNotSupported is the title here.
                    await UserDialogs.Instance.AlertAsync(":( " + ResourceStrings.NotGrantedRights, ResourceStrings.PhotoIsNotSupported, ResourceStrings.OK);
                    return;
                }

                await SelectPhotosProcess(action, multiple);
            }
            catch (MediaPermissionException e)
            {
                SentrySdk.CaptureException(e);
                await UserDialogs.Instance.AlertAsync(e.Message, ":( " + ResourceStrings.NotGrantedRights, ResourceStrings.OK);
                return;
            }
            catch (Exception e)
            {
                SentrySdk.CaptureException(e);
            }
        }

        public async Task TakePhoto(BasePageModel page, Func<PhotoModel, Task> action)
        {
            using (new BusyHelper(page, ResourceStrings.Loading))
            {
                try
                {
                    await CrossMedia.Current.Initialize();

                    // The inner try handles failures from the support check, the camera and the
                    // callback. The outer catch only sees failures from Initialize.
                    try
                    {
                        if (!CrossMedia.Current.IsTakePhotoSupported)
                        {
                            await page.DisplayAlert(ResourceStrings.PhotoIsNotSupported, ":( " + ResourceStrings.NotGrantedRights, ResourceStrings.OK);
                            return;
                        }

                        var options = new StoreCameraMediaOptions { PhotoSize = PhotoSize.Large };
                        // A null SchoolId counts as 0. Every school except 44 gets
                        // CompressionQuality 60, while school 44 keeps the option's default.
                        if (SchoolHelper.SchoolId.GetValueOrDefault() != 44)
                            options.CompressionQuality = 60;

                        var file = await CrossMedia.Current.TakePhotoAsync(options);
                        // A null file means no photo came back, so action is not called.
                        if (file == null)
                            return;

                        // The rotated stream is not disposed here, so the callback takes ownership
                        // of it.
                        await action(new PhotoModel
                        {
                            Path = file.Path,
                            File = file.GetStreamWithImageRotatedForExternalStorage()
                        });
                    }
                    catch (MediaPermissionException e)
                    {
                        SentrySdk.CaptureException(e);
                        await page.DisplayAlert(":( " + ResourceStrings.NotGrantedRights, e.Message, ResourceStrings.OK);
                        return;
                    }
                    catch (Exception e)
                    {
                        SentrySdk.CaptureException(e);
                    }
                }
                catch (Exception e)
                {
                    SentrySdk.CaptureException(e);
                }
            }
        }

        /// <summary>
        /// Same flow as the page overload, but with no busy indicator, UserDialogs alerts, and no
        /// SchoolId-based CompressionQuality.
        /// </summary>
        public async Task TakePhoto(Func<PhotoModel, Task> action)
        {
            try
            {
                await CrossMedia.Current.Initialize();

                try
                {
                    if (!CrossMedia.Current.IsTakePhotoSupported)
                    {
                        await UserDialogs.Instance.AlertAsync(":( " + ResourceStrings.NotGrantedRights, ResourceStrings.PhotoIsNotSupported, ResourceStrings.OK);
                        return;
                    }

                    var options = new StoreCameraMediaOptions { PhotoSize = PhotoSize.Large };

                    var file = await CrossMedia.Current.TakePhotoAsync(options);
                    if (file == null)
                        return;

                    await action(new PhotoModel
                    {
                        Path = file.Path,
                        File = file.GetStreamWithImageRotatedForExternalStorage()
                    });
                }
                catch (MediaPermissionException e)
                {
                    SentrySdk.CaptureException(e);
                    await UserDialogs.Instance.AlertAsync(e.Message, ":( " + ResourceStrings.NotGrantedRights, ResourceStrings.OK);
                    return;
                }
                catch (Exception e)
                {
                    SentrySdk.CaptureException(e);
                }
            }
            catch (Exception e)
            {
                SentrySdk.CaptureException(e);
            }
        }

        /// <summary>
        /// Shared by both SelectPhoto overloads, which have already initialized the plugin and
        /// checked pick support. MaxWidthHeight scales each photo so its longer side is at most
        /// 3000 while keeping its aspect ratio; for example, 6000x4000 becomes 3000x2000.
        /// </summary>
        private async Task SelectPhotosProcess(Func<List<PhotoModel>, Task> action, bool multiple)
        {
            PickMediaOptions options = new PickMediaOptions
            {
                PhotoSize = PhotoSize.MaxWidthHeight,
                MaxWidthHeight = 3000
            };

            // Same SchoolId rule as TakePhoto: quality 60 unless the id is 44, with a null id
            // treated as 0.
            if (SchoolHelper.SchoolId.GetValueOrDefault() != 44)
                options.CompressionQuality = 60;

            if (multiple)
            {
                var multiOptions = new MultiPickerOptions();
                var result = await CrossMedia.Current.PickPhotosAsync(options, multiOptions);

                // A null or empty multi-pick result ends the method without calling action.
                if (result == null || result.Count == 0)
                    return;

                // ToList opens every stream before action runs, in the order the picker returned
                // the files.
                await action(result.Select(x => new PhotoModel
                {
                    Path = x.Path,
                    File = x.GetStreamWithImageRotatedForExternalStorage()
                }).ToList());

                return;
            }

            var file = await CrossMedia.Current.PickPhotoAsync(options);
            if (file == null)
                return;

            // A single pick is wrapped in a one-element list, so callers handle both modes the
            // same way.
            await action(new List<PhotoModel>
            {
                new PhotoModel
                {
                    Path = file.Path,
                    File = file.GetStreamWithImageRotatedForExternalStorage()
                }
            });
        }
    }
}
