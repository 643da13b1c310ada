using System.Collections.ObjectModel;
using System.Linq;
using SchoolApp.Base.ViewModels;

namespace SchoolApp.Models
{
    /// <summary>
    /// Photos, videos and files attached to a message, lesson, report or news item. Photo1 to
    /// Photo3 and Video3 are the preview slots the views bind to; MorePhotos counts the photos
    /// beyond the three previews.
    /// </summary>
    public class AttachmentsModel : BaseEntityModel
    {
        private ObservableCollection<ExtendedFileStorageModel> _Photos = new ObservableCollection<ExtendedFileStorageModel>();
        private ObservableCollection<ExtendedFileStorageModel> _Videos = new ObservableCollection<ExtendedFileStorageModel>();
        private ObservableCollection<ExtendedFileStorageModel> _Files = new ObservableCollection<ExtendedFileStorageModel>();
        private ExtendedFileStorageModel _Photo1;
        private ExtendedFileStorageModel _Photo2;
        private ExtendedFileStorageModel _Photo3;
        private ExtendedFileStorageModel _Video3;

        /// <summary>
        /// Assigning a new list refills the preview slots; changes made inside the list need
        /// RefreshPhotos.
        /// </summary>
        public ObservableCollection<ExtendedFileStorageModel> Photos
        {
            get { return _Photos; }
            set
            {
                SetField(ref _Photos, value);
                RefreshPhotos();
            }
        }

        public ObservableCollection<ExtendedFileStorageModel> Videos
        {
            get { return _Videos; }
            set
            {
                SetField(ref _Videos, value);
                RefreshVideos();
            }
        }

        public ObservableCollection<ExtendedFileStorageModel> Files
        {
            get { return _Files; }
            set { SetField(ref _Files, value); }
        }

        public ExtendedFileStorageModel Photo1 { get { return _Photo1; } set { SetField(ref _Photo1, value); } }
        public ExtendedFileStorageModel Photo2 { get { return _Photo2; } set { SetField(ref _Photo2, value); } }
        public ExtendedFileStorageModel Photo3 { get { return _Photo3; } set { SetField(ref _Photo3, value); } }

        /// <summary>
        /// The third video slot; with more than three videos a tap on it opens the whole list.
        /// </summary>
        public ExtendedFileStorageModel Video3 { get { return _Video3; } set { SetField(ref _Video3, value); } }

        /// <summary>
        /// Count beyond the three previews; e.g. 5 photos gives 2, and 3 or fewer gives null.
        /// </summary>
        public int? MorePhotos { get { return (Photos != null && Photos.Count > 3) ? Photos.Count - 3 : null; } }

        /// <summary>
        /// Fills Photo1 to Photo3 from the first three photos.
        /// </summary>
        public void RefreshPhotos()
        {
            Photo3 = Photo2 = Photo1 = null;

            if (Photos != null && Photos.Any())
            {
                Photo1 = Photos[0];

                if (Photos.Count > 1)
                {
                    Photo2 = Photos[1];

                    if (Photos.Count > 2)
                    {
                        Photo3 = Photos[2];
                    }
                }
            }

            // MorePhotos is computed, so its change is raised by hand.
            OnPropertyChanged(nameof(MorePhotos), true);
        }

        /// <summary>
        /// Fills the third video slot from the video list.
        /// </summary>
        public void RefreshVideos()
        {
            Video3 = Videos != null && Videos.Count > 2 ? Videos[2] : null;
        }
    }
}
