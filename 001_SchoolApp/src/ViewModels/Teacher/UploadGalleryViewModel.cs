/*
 * Lets a teacher pick several images, remove any before sending, and upload them as gallery
 * entries. Picking appends to PickedImages, and HasImages tracks whether that list is non-empty;
 * submitting uploads each image, inserts one Gallery row per successful upload tagged with the
 * session's mobile, then resets the form.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolApp.Services;

namespace SchoolApp.ViewModels.Teacher;

public partial class UploadGalleryViewModel : BaseViewModel
{
    private readonly DatabaseService _db;
    private readonly SessionService _session;
    private readonly FileUploadService _upload;

    public UploadGalleryViewModel(DatabaseService db, SessionService session, FileUploadService upload)
    {
        _db = db;
        _session = session;
        _upload = upload;
        Title = "Upload Gallery";
    }

    public ObservableCollection<PickedFile> PickedImages { get; } = new();

    [ObservableProperty] private string galleryTitle = string.Empty;
    [ObservableProperty] private bool hasImages;

    [RelayCommand]
    private async Task PickImagesAsync()
    {
        var files = await FileUploadHelper.PickMultipleImagesAsync();
        // An empty pick leaves the current selection untouched, and new picks append rather than
        // replace.
        if (files.Count == 0) return;
        foreach (var f in files) PickedImages.Add(f);
        HasImages = PickedImages.Count > 0;
    }

    [RelayCommand]
    private void RemoveImage(PickedFile pic)
    {
        PickedImages.Remove(pic);
        // HasImages is a separate property, so every change to PickedImages must recompute it.
        HasImages = PickedImages.Count > 0;
    }

    [RelayCommand]
    private async Task SubmitAsync()
    {
        if (PickedImages.Count == 0)
        {
            await Navigation.ShowToastAsync("Pick at least one image.", ToastDuration.Short);
            return;
        }

        await RunAsync(async () =>
        {
            int uploaded = 0;
            string? lastUploadError = null;

            foreach (var img in PickedImages)
            {
                var outcome = await _upload.UploadAsync(img, "gallery");
                // A failed or pathless upload is skipped, not fatal, and only the last error
                // message is kept: with two of five failing, three rows are inserted and no error
                // is raised.
                if (!outcome.Ok || string.IsNullOrWhiteSpace(outcome.Path))
                {
                    lastUploadError = outcome.ErrorMessage;
                    continue;
                }

                string path = outcome.Path;

                await _db.ExecuteAsync(
                    @"
                INSERT INTO Gallery (Title, ImagePath, CreatedOn, CreatedBy, UploadedBy)
                VALUES (@title, @path, GETDATE(), @createdBy, @uploadedBy)",
                    new Dictionary<string, object?>
                    {
                        ["title"] = string.IsNullOrWhiteSpace(GalleryTitle) ? img.FileName : GalleryTitle.Trim(),
                        ["path"] = path,
                        ["createdBy"] = _session.Mobile,
                        ["uploadedBy"] = _session.Mobile,
                    });
                uploaded++;
            }

            if (uploaded == 0)
            {
                // This is reached only when every upload failed.
                throw new InvalidOperationException(lastUploadError ?? "Could not upload any images.");
            }

            await Navigation.ShowToastAsync($"{uploaded} image(s) uploaded.", ToastDuration.Short);
            // The form is cleared after any success, including images whose upload failed.
            PickedImages.Clear();
            HasImages = false;
            GalleryTitle = string.Empty;
        }, "Could not upload images.");
    }
}
