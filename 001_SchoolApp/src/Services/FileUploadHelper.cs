/*
 * Shows the platform file picker on the main thread and reads each chosen file fully into memory
 * as a PickedFile holding a name, a content type and bytes. PickAsync returns one file or null,
 * and PickMultipleImagesAsync returns a list that is empty on cancel. Exceptions are reported
 * through Navigation.ShowToastAsync and are not rethrown.
 */
using CommunityToolkit.Maui.Core;
using SchoolApp.Services;

namespace SchoolApp.Services;

/// <summary>
/// Cross-platform file picker using .NET MAUI.
/// </summary>
public static class FileUploadHelper
{
    /// <summary>
    /// Opens the native file picker and returns the picked file, or null if cancelled.
    /// </summary>
    public static Task<PickedFile?> PickAsync(bool imagesOnly = false)
        => MainThread.InvokeOnMainThreadAsync<PickedFile?>(async () =>
        {
            try
            {
                // imagesOnly limits the picker to image types; otherwise any file type is allowed.
                var options = imagesOnly
                    ? new PickOptions { PickerTitle = "Select an image", FileTypes = FilePickerFileType.Images }
                    : new PickOptions { PickerTitle = "Select a file" };

                var result = await FilePicker.Default.PickAsync(options);
                // Cancelling gives null, without a toast.
                if (result == null) return null;

                // The whole file is buffered in memory, so memory use grows with file size.
                using var stream = await result.OpenReadAsync();
                using var ms     = new MemoryStream();
                await stream.CopyToAsync(ms);

                // A missing content type falls back to application/octet-stream.
                return new PickedFile(
                    result.FileName,
                    result.ContentType ?? "application/octet-stream",
                    ms.ToArray());
            }
            catch (Exception ex)
            {
                // On an error the result is null, the same as a cancel.
                await Navigation.ShowToastAsync("Could not pick file: " + ex.Message, ToastDuration.Short);
                return null;
            }
        });

    /// <summary>Picks multiple images; returns an empty list if cancelled.</summary>
    public static Task<List<PickedFile>?> PickMultipleImagesAsync()
        => MainThread.InvokeOnMainThreadAsync<List<PickedFile>?>(async () =>
        {
            var list = new List<PickedFile>();
            try
            {
                var results = await FilePicker.Default.PickMultipleAsync(new PickOptions
                {
                    PickerTitle = "Select images",
                    FileTypes   = FilePickerFileType.Images,
                });

                // Cancelling gives an empty list rather than null.
                if (results == null) return list;

                foreach (var result in results)
                {
                    using var stream = await result.OpenReadAsync();
                    using var ms     = new MemoryStream();
                    await stream.CopyToAsync(ms);
                    list.Add(new PickedFile(
                        result.FileName,
                        result.ContentType ?? "image/jpeg",
                        ms.ToArray()));
                }
            }
            catch (Exception ex)
            {
                // Files read before the failure remain in the returned list, so the result can be
                // partial.
                await Navigation.ShowToastAsync("Could not pick images: " + ex.Message, ToastDuration.Short);
            }
            return list;
        });
}
