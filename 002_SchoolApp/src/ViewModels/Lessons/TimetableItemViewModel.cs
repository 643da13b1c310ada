/*
 * Shows one timetable entry as it applies to a single pupil. Init takes the entry and the pupil
 * ID. Each time the view appears, the entry is fetched from ITimetableItemService for that pupil.
 * The notes, topic, teacher, attendance and mark are copied into TimetableItem, and stored photo
 * names are resolved into Images.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Acr.UserDialogs;
using FreshMvvm;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using Xamarin.Forms;

namespace SchoolApp.ViewModels.Lessons
{
    class TimetableItemViewModel : BasePageModel
    {
        public TimetableItemView TimetableItem { get; set; }
        public int PupilID { get; set; }

        public List<TimetableImage> TimetableImages { get; set; }

        private ObservableCollection<ImageSource> _Images;
        public ObservableCollection<ImageSource> Images
        {
            get { return _Images; }
            set
            {
                _Images = value;
                RaisePropertyChanged(nameof(Images));
            }
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            // initData must be TimetableItemViewModelInitData; any other object gives null here,
            // and the next line throws.
            var model = initData as TimetableItemViewModelInitData;
            TimetableItem = model.TimetableItem;
            PupilID = model.PupilID;
        }

        /// <summary>
        /// Unlike the edit page, this reloads on every appearance, with no external-tool check.
        /// </summary>
        protected async override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            using (UserDialogs.Instance.Loading("Завантаження"))
            {
                PageHeaderFilterSelected = new PageHeaderFilter() { Name = "12-12" };
                TimetableImages = new List<TimetableImage>();
                var service = FreshIOC.Container.Resolve<ITimetableItemService>();
                // The pupil ID is passed so that the attendance and mark returned belong to that
                // pupil.
                var result = await service.GetTimetableItem(TimetableItem.Id, PupilID, TimetableItem.Type);

                var timetableModel = result.Content;
                // With no content, the values passed in stay as they were and no photos are shown.
                if (timetableModel != null)
                {
                    TimetableItem.Id = timetableModel.TimetableID;
                    TimetableItem.Notes = timetableModel.Notes;
                    TimetableItem.Topic = timetableModel.Topic;
                    TimetableItem.TeacherFullName = timetableModel.TeacherFullName;
                    TimetableItem.IsPresent = timetableModel.IsPresent;
                    TimetableItem.Mark = timetableModel.Mark;

                    foreach (var imageName in timetableModel.Images)
                    {
                        var storeHelper = new StoreImagesHelper();
                        // Lessons read from the Photo storage type and other types from Home;
                        // names without a URL are skipped.
                        var url = await storeHelper.GetImageURL(TimetableItem.Type == TimetableType.Lesson ? StoreImageType.Photo : StoreImageType.Home, TimetableItem.Id.ToString(), imageName);
                        if (!string.IsNullOrEmpty(url))
                        {
                            var imageSource = ImageSource.FromUri(new Uri(url));
                            TimetableImages.Add(new TimetableImage() { Image = imageSource, Name = imageName });
                        }
                    }
                }

                // Set outside the null check, so Images is always a collection, empty when nothing
                // was loaded.
                Images = new ObservableCollection<ImageSource>(TimetableImages.Select(x => x.Image));
            }
        }
    }

    /// <summary>
    /// Entry and pupil handed to TimetableItemViewModel.Init.
    /// </summary>
    public class TimetableItemViewModelInitData
    {
        public TimetableItemView TimetableItem { get; set; }

        public int PupilID { get; set; }
    }
}
