using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Acr.UserDialogs;
using SchoolApp.Resx;

namespace SchoolApp.Base.Helpers
{
	/// <summary>
	/// Asks for camera access before scanning, returning the final permission status so callers can
	/// decide whether to open the scanner.
	/// </summary>
	public static class ScanHelper
	{
		public static async Task<PermissionStatus> CheckAndRequestCameraPermission()
		{
			var status = await Permissions.CheckStatusAsync<Permissions.Camera>();

			if (status == PermissionStatus.Granted)
				return status;

			if (status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
			{
				// Prompt the user to turn on in settings
				// On iOS once a permission has been denied it may not be requested again from the application
				UserDialogs.Instance.Alert(ResourceStrings.Access, ResourceStrings.PleaseGiveAccessCamera, ResourceStrings.OK);
				return status;
			}

			// On Android this is true after a previous refusal, so an explanation is shown before
			// asking again.
			if (Permissions.ShouldShowRationale<Permissions.Camera>())
			{
				UserDialogs.Instance.Alert(ResourceStrings.Access, ResourceStrings.PleaseGiveAccessForPhotos, ResourceStrings.OK);
			}

			// Denied on other platforms still reaches this request, because there the prompt can
			// be shown again.
			status = await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<Permissions.Camera>();
			return status;

		}
	}
}
