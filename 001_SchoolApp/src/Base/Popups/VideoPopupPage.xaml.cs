/*
 * Plays a video in a popup page. The constructor configures the shared media manager, sets the
 * video source and binds the page to itself so the close command can be bound. When the page
 * disappears, playback is stopped and any error is reported instead of thrown.
 */
using System;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using SchoolApp.Base.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SchoolApp.Base.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VideoPopupPage
    {
        public VideoPopupPage(string videoURL)
        {
            InitializeComponent();

            // These settings go on the shared Current instance, so they remain in effect for any
            // later playback in the app.
            MediaManager.CrossMediaManager.Current.RetryPlayOnFailed = true;
            MediaManager.CrossMediaManager.Current.Notification.Enabled = false;
            MediaManager.CrossMediaManager.Current.Notification.ShowNavigationControls = false;
            MediaManager.CrossMediaManager.Current.Notification.ShowPlayPauseControls = false;
            MediaManager.CrossMediaManager.Current.MediaPlayer.ShowPlaybackControls = true;

            VideoViewControl.Source = videoURL;

            // Makes bindings resolve against this page's own properties, such as CloseCommand.
            BindingContext = this;
        }

        public ICommand CloseCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Pops only while a popup is open, so a repeated close does nothing.
                    if (PopupNavigation.Instance.PopupStack.Count > 0)
                    {
                        await Xamarin.Forms.Application.Current.MainPage.Navigation.PopPopupAsync();
                    }
                });
            }
        }

        protected async override void OnDisappearing()
        {
            try
            {
                await VideoHelper.StopVideo();
            }
            catch (Exception ex)
            {
                // An exception escaping this async void method could crash the app; catching it
                // also lets base.OnDisappearing still run.
                Crashes.TrackError(ex);
            }

            base.OnDisappearing();
        }
    }
}
