/*
 * Backs a popup that lists video files and plays one when it is tapped. The constructor takes the
 * collection and sizes items from the screen width. ShowVideoCommand passes the chosen item's
 * LocalStorageFile to VideoHelper.PlayVideo inside a busy scope.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Base.Helpers;
using Acr.UserDialogs;

namespace SchoolApp.Base.Popups
{
    public class VideoViewerViewModel : PropertyChangedBase
    {
        ObservableCollection<ExtendedFileStorageModel> _Videos;
        public VideoViewerViewModel(ObservableCollection<ExtendedFileStorageModel> videos)
        {
            Videos = videos;
            // Each item's height is a fifth of the screen width, so a 1080-wide screen gives 216.
            ItemHeight = App.ScreenWidth / 5;
        }

        public double ItemHeight { get; set; }
        public ObservableCollection<ExtendedFileStorageModel> Videos
        {
            get { return _Videos; }
            set { SetField(ref _Videos, value); }
        }

        public ICommand ShowVideoCommand
        {
            get
            {
                // A new Command is built on every read of this property.
                return new Microsoft.Maui.Controls.Command<ExtendedFileStorageModel>(OnShowVideo);
            }
        }

        private async void OnShowVideo(ExtendedFileStorageModel model)
        {
            using (new BusyViewModelHelper())
            {
                // Hides any loading dialog before playback starts. The using scope ends only when
                // PlayVideo's task completes.
                UserDialogs.Instance.HideLoading();
                await VideoHelper.PlayVideo(model.LocalStorageFile);
            }

        }
    }
}
