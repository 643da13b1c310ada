/*
 * Implements IPhotoHandler on the MAUI MediaPicker. It picks or captures one photo, reads it,
 * recompresses it at quality 60 through IImageCompressionService, and passes the result to the
 * callback as a PhotoModel. As in the CrossMedia handler, the page overloads wrap the work in a
 * BusyHelper and alert through the page, while the others use UserDialogs. PermissionException is
 * reported to Sentry and shown to the user. Every other exception, including one thrown by the
 * callback, is only reported and swallowed. Selection always produces a list of at most one photo.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Media;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.ViewModels;
using SchoolApp.Base.Services;
using Acr.UserDialogs;
using SchoolApp.Resx;
using Sentry;

namespace SchoolApp.Base.MediaHandlers.Photo
{
    public class MediaPickerPhotoHandler : IPhotoHandler
    {
        public async Task SelectPhoto(BasePageModel page, Func<List<PhotoModel>, Task> action, bool multiple = true)
        {
            using (new BusyHelper(page, ResourceStrings.Loading))
            {
                try
                {
                    // The picker raises PermissionException when access is refused; it is caught
                    // below and shown with its own message.
                    await SelectPhotoInternal(action);
                }
                catch (PermissionException e)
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
        }

        public async Task SelectPhoto(Func<List<PhotoModel>, Task> action, bool multiple = true)
        {
            try
            {
                await SelectPhotoInternal(action);
            }
            catch (PermissionException e)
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
                    await TakePhotoInternal(action);
                }
                catch (PermissionException e)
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
        }

        public async Task TakePhoto(Func<PhotoModel, Task> action)
        {
            try
            {
                await TakePhotoInternal(action);
            }
            catch (PermissionException e)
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

        private async Task SelectPhotoInternal(Func<List<PhotoModel>, Task> action)
        {
            var options = new MediaPickerOptions
            {
                Title = ResourceStrings.Photos
            };

            // A null file means nothing was picked, so the method returns without calling action.
            var file = await MediaPicker.PickPhotoAsync(options);

            if (file == null)
            {
                return;
            }

            // This stream is read to its end by CompressImage before action runs.
            var stream = await file.OpenReadAsync();

            await action(new List<PhotoModel>
            {
                new PhotoModel
                {
                    // Path points to the original file, while File holds the recompressed bytes,
                    // so the two can differ in size.
                    Path = file.FullPath,
                    File = CompressImage(stream)
                }
            });
        }

        private async Task TakePhotoInternal(Func<PhotoModel, Task> action)
        {
            // Because this helper has no page, the unsupported-capture alert always goes through
            // UserDialogs, even when a page overload called it.
            if (!MediaPicker.IsCaptureSupported)
            {
                await UserDialogs.Instance.AlertAsync(":( " + ResourceStrings.NotGrantedRights, ResourceStrings.PhotoIsNotSupported, ResourceStrings.OK);
                return;
            }

            var options = new MediaPickerOptions
            {
                Title = ResourceStrings.Photos
            };

            var file = await MediaPicker.CapturePhotoAsync(options);

            if (file == null)
            {
                return;
            }

            var stream = await file.OpenReadAsync();

            await action(new PhotoModel
            {
                Path = file.FullPath,
                File = CompressImage(stream)
            });
        }

        /// <summary>
        /// Copies the whole source stream into a byte array, so memory use grows with photo size.
        /// It hands the bytes to the resolved IImageCompressionService at quality 60. The result is
        /// wrapped in a new MemoryStream positioned at 0. The source stream is left open.
        /// </summary>
        private Stream CompressImage(Stream file)
        {
            byte[] bytes;
            using (var ms = new MemoryStream())
            {
                file.CopyTo(ms);
                bytes = ms.ToArray();
            }

            return new MemoryStream(ServiceHelper.GetService<IImageCompressionService>().CompressImage(bytes, 60));
        }
    }
}
