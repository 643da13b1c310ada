/*
 * A banner showing the app's network state. It subscribes to network-status messages and registers
 * with AccountManager, which can later call Unsubscribe. Refresh then applies SyncManager's
 * current status so the banner is correct before any message arrives.
 */
using SchoolApp.Resx;
using SchoolApp.Synchronization;

namespace SchoolApp.Base.Controls.Network;

public partial class NetworkView : ContentView, IMessagingCenterSubscribtion
{
	public NetworkView()
	{
		InitializeComponent();

		MessagingCenter.Instance.Subscribe<AppNetworkStatusMessage>(this, nameof(AppNetworkStatusMessage),
			ApplyStatus);
		AccountManager.Instance.RegisterMessagingCenterSubscribtion(this);
		Refresh();
	}

	private void ApplyStatus(AppNetworkStatusMessage message)
	{
		// Connecting and ServerOnline hide the banner. Any other status shows it, but only Offline
		// and ServerOffline set colour and text. Other statuses keep whatever was last shown.
		if (message.Status is AppNetworkStatus.Connecting or AppNetworkStatus.ServerOnline)
		{
			IsVisible = false;
		}
		else
		{
			IsVisible = true;

			if (message.Status is AppNetworkStatus.Offline)
			{
				BackgroundColor = (Color)Application.Current!.Resources["Danger400Color"];
				NetworkLabel.Text = ResourceStrings.Network_NoInternetConnection;
			}
			else if (message.Status is AppNetworkStatus.ServerOffline)
			{
				BackgroundColor = (Color)Application.Current!.Resources["WarningColor"];
				NetworkLabel.Text = ResourceStrings.Network_SlowOrNoInternetConnection;
			}
		}
	}

	public void Refresh()
	{
		ApplyStatus(new AppNetworkStatusMessage
		{
			Status = SyncManager.Instance.AppNetworkStatus
		});
	}

	public void Unsubscribe()
	{
		MessagingCenter.Instance.Unsubscribe<AppNetworkStatusMessage>(this, nameof(AppNetworkStatusMessage));
	}
}
