/*
 * One mark given to a pupil for a lesson: the record ID, pupil, mark type, optional value of that
 * type, numeric mark, comment and day. It also carries the IDs of the class characteristics
 * attached to the mark. Every member except ClassCharacteristicIDs raises change notification
 * through SetField.
 */
using System;
using System.Collections.Generic;

namespace SchoolApp.Models
{
    public class DiaryLessonPupilMark : Base.ViewModels.BaseEntityModel
    {
        /// <summary>
        /// A plain auto-property, so replacing this list or editing it raises no notification.
        /// </summary>
        public List<int> ClassCharacteristicIDs { get; set; }

        private int _ClassTimetablePupilMarkID;
        public int ClassTimetablePupilMarkID
        {
            get { return _ClassTimetablePupilMarkID; }
            set { SetField(ref _ClassTimetablePupilMarkID, value); }
        }

        private int _PupilID;
        public int PupilID
        {
            get { return _PupilID; }
            set { SetField(ref _PupilID, value); }
        }

        private int _MarkTypeID;
        public int MarkTypeID
        {
            get { return _MarkTypeID; }
            set { SetField(ref _MarkTypeID, value); }
        }

        /// <summary>
        /// Nullable, unlike Mark: a mark can exist without a chosen type value, while Mark reads 0
        /// when never set.
        /// </summary>
        private int? _MarkTypeValueID;
        public int? MarkTypeValueID
        {
            get { return _MarkTypeValueID; }
            set { SetField(ref _MarkTypeValueID, value); }
        }

        private int _Mark;
        public int Mark
        {
            get { return _Mark; }
            set { SetField(ref _Mark, value); }
        }

        private string _Comment;
        public string Comment
        {
            get { return _Comment; }
            set { SetField(ref _Comment, value); }
        }

        /// <summary>
        /// Day is not nullable and reads DateTime.MinValue until assigned.
        /// </summary>
        private DateTime _Day;
        public DateTime Day
        {
            get { return _Day; }
            set { SetField(ref _Day, value); }
        }
    }
}
