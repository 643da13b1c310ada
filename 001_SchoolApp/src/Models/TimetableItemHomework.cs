/*
 * Holds the homework for one pupil on a timetable entry together with the pupil's answer, built
 * from a TimetableHomeworkModel by FromModel. FromModel copies the model's fields, splits its
 * HomeworkImages by file type into HomeworkFiles and HomeworkImages, and then calls UpdateStatus.
 * UpdateStatus picks IconColor from application resources by status and answer. Changing
 * HomeworkAnswer or Files also invokes OnChanged when one is set. TimetableItemViewString extends
 * TimetableItemView with string forms of presence and mark.
 */
using SchoolApp.Base.ViewModels;
using SchoolApp.Shared.Helpers;
using SchoolApp.Shared.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SchoolApp.Models
{
    public class TimetableItemHomework : BaseEntityModel
    {
        private string _Homework;
        public string Homework
        {
            get { return _Homework; }
            set { SetField(ref _Homework, value, nameof(Homework)); }
        }

        private string _HomeworkAnswer;
        public string HomeworkAnswer
        {
            get { return _HomeworkAnswer; }
            set
            {
                // The values are compared before SetField because afterwards the field already
                // holds the new value; string comparison is by content.
                bool isChanged = _HomeworkAnswer != value;

                SetField(ref _HomeworkAnswer, value, nameof(HomeworkAnswer));
                if (isChanged)
                    OnChanged?.Invoke();
            }
        }

        private List<FileStorageModel> _Files;
        public List<FileStorageModel> Files
        {
            get { return _Files; }
            set
            {
                // List comparison here is by reference, so the same list instance with edited
                // contents does not count as a change.
                bool isChanged = _Files != value;

                SetField(ref _Files, value, nameof(Files));
                if (isChanged)
                    OnChanged?.Invoke();
            }
        }

        private int _TimetablePupilID;
        public int TimetablePupilID
        {
            get { return _TimetablePupilID; }
            set { SetField(ref _TimetablePupilID, value, nameof(TimetablePupilID)); }
        }

        public string CourseLessonURL { get; set; }
        public List<FileStorageModel> CourseLessonFiles { get; set; }

        public HomeworkStatus HomeworkStatus { get; set; }

        private Microsoft.Maui.Graphics.Color _IconColor;
        public Microsoft.Maui.Graphics.Color IconColor
        {
            get { return _IconColor; }
            set { SetField(ref _IconColor, value, nameof(IconColor)); }
        }

        public static TimetableItemHomework FromModel(TimetableHomeworkModel model)
        {
            // A null model yields null rather than an empty item.
            if (model == null)
                return null;

            // Both file lists come from model.HomeworkImages: null entries are dropped and a null
            // source gives an empty list. For example, [File a, Image b, null] gives HomeworkFiles
            // [a] and HomeworkImages [b].
            var item = new TimetableItemHomework
            {
                Files = model.HomeworkAnswerFiles,
                HomeworkFiles = model?.HomeworkImages?.Where(x => x != null && x.FileType == Shared.Helpers.FileStorageType.File).ToList() ?? new List<FileStorageModel>(),
                HomeworkImages = model?.HomeworkImages?.Where(x => x != null && x.FileType == Shared.Helpers.FileStorageType.Image).ToList() ?? new List<FileStorageModel>(),
                HomeworkAnswer = model.HomeworkAnswer,
                Homework = model.Homework,
                TimetablePupilID = model.TimetablePupilID,
                CourseLessonURL = model.CourseLesson != null ? Base.RestService.RestServiceClient.GetSiteURL(model.CourseLesson.StorageURL) : null,
                CourseLessonFiles = model?.Files,
                HomeworkStatus = model.HomeworkStatus,
            };

            // Runs after the initializer so that HomeworkStatus, HomeworkAnswer and Files are
            // already set when the color is chosen.
            item.UpdateStatus();

            return item;
        }

        /// <summary>
        /// The setters do not call this, so after changing HomeworkStatus, HomeworkAnswer or Files
        /// a caller must call it again to refresh IconColor. The resource keys must exist in
        /// Application.Current.Resources and hold Color values.
        /// </summary>
        public void UpdateStatus()
        {
            if (HomeworkStatus == HomeworkStatus.Done)
            {
                IconColor = (Microsoft.Maui.Graphics.Color)Microsoft.Maui.Controls.Application.Current.Resources["SuccessColor"];
                return;
            }

            // If the status is not Done and there is no answer text and no files, the neutral
            // color is used. Any answer text or at least one file gives the warning color, for
            // example an empty answer with one file.
            if (String.IsNullOrEmpty(HomeworkAnswer) && Files?.Any() != true)
                IconColor = (Microsoft.Maui.Graphics.Color)Microsoft.Maui.Controls.Application.Current.Resources["Neutral700Color"];
            else
                IconColor = (Microsoft.Maui.Graphics.Color)Microsoft.Maui.Controls.Application.Current.Resources["WarningColor"];
        }

        private List<FileStorageModel> _HomeworkImages;
        public List<FileStorageModel> HomeworkImages
        {
            get { return _HomeworkImages; }
            set { SetField(ref _HomeworkImages, value, nameof(HomeworkImages)); }
        }

        private List<FileStorageModel> _HomeworkFiles;
        public List<FileStorageModel> HomeworkFiles
        {
            get { return _HomeworkFiles; }
            set { SetField(ref _HomeworkFiles, value, nameof(HomeworkFiles)); }
        }
    }

    public class TimetableItemViewString : TimetableItemView
    {
        private string _IsPresentString;
        public string IsPresentString
        {
            get { return _IsPresentString; }
            set { SetField(ref _IsPresentString, value, nameof(IsPresentString)); }
        }

        private string _MarkString;
        public string MarkString
        {
            get { return _MarkString; }
            set { SetField(ref _MarkString, value, nameof(MarkString)); }
        }
    }
}
