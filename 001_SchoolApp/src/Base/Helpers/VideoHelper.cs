/*
 * Builds preview images for video files from the frame at one second, using MediaManager's
 * extractor. It sets each model's PreviewImage and falls back to "grey_gradient" when no frame is
 * returned or extraction throws. One overload reads a remote StorageURL and the other a local
 * file. It also opens a popup page that plays a video URL.
 */
using MediaManager;
using MediaManager.Forms;
using SchoolApp.Base.Popups;
using SchoolApp.Models;
using SchoolApp.Shared.Helpers;

namespace SchoolApp.Base.Helpers;

public static class VideoHelper
{
	public static async Task<ImageSource> GetVideoPlaceholder(FileStorageModel model)
	{
		var mediaItem = await CrossMediaManager.Current.Extractor.CreateMediaItem(model.StorageURL);

		return (await CrossMediaManager.Current.Extractor.GetVideoFrame(mediaItem, TimeSpan.FromSeconds(1))).ToImageSource();
	}

	public static async Task FetchPlaceholders(List<ExtendedFileStorageModel> models)
	{
		// Models are processed one after another, and a failure only affects its own model.
		foreach (ExtendedFileStorageModel model in models)
		{
			try
			{
				var placeholder = await GetVideoPlaceholder(model.FileStorageModel);

				MainThread.BeginInvokeOnMainThread(() =>
				{
					// Set on the main thread. A null frame falls back to the gradient image.
					model.PreviewImage = placeholder ?? "grey_gradient";
				});
			}
			catch (Exception)
			{
				// Unlike the success path, this assignment runs on the current thread, not through
				// the main thread.
				model.PreviewImage = "grey_gradient";
			}
		}
	}

	public static async Task<ImageSource> GetVideoPlaceholder(ExtendedFileStorageModel model)
	{
		var mediaItem = await CrossMediaManager.Current.Extractor.CreateMediaItem(model.LocalStorageFile);

		return (await CrossMediaManager.Current.Extractor.GetVideoFrame(mediaItem, TimeSpan.FromSeconds(1))).ToImageSource();
	}

	public static async Task FetchPlaceholders(ExtendedFileStorageModel model)
	{
		try
		{

			var placeholder = await GetVideoPlaceholder(model);

			MainThread.BeginInvokeOnMainThread(() =>
				{
					model.PreviewImage = placeholder ?? "grey_gradient";
				});
		}
		catch (Exception)
		{
			model.PreviewImage = "grey_gradient";
		}
	}

	public static async Task PlayVideo(string videoURL)
	{
		try
		{
			await PopupPageNavigation.NavigateAsync(new VideoPlayerPopupPage(videoURL));
		}
		catch (Exception ex)
		{
			// Navigation failures are only reported to Sentry. Nothing is rethrown to the caller.
			Sentry.SentrySdk.CaptureException(ex);
		}
	}
}
