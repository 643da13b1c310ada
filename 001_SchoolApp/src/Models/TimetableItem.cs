/*
 * Models one timetable entry for attendance and homework: its type, date, topic, notes, teacher,
 * pupils, video conference data, cancellation flags and homework deadline. Pupils holds the full
 * list, while ActivePupils and PresentPupils are separate lists filled by the caller. The one
 * piece of logic is the AreAllAbsent setter. It clears presence and online state on every pupil in
 * Pupils and then calls the TrackAreAllAbsent callback, so a listener sees the pupils already
 * updated.
 */
using SchoolApp.Base;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.RestService;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Resx;
using SchoolApp.Shared.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.NetworkInformation;

namespace SchoolApp.Models
{
    public class TimetableItem : BaseEntityModel
    {
        private int _Id;
        public int Id
        {
            get { return _Id; }
            set { SetField(ref _Id, value, nameof(Id)); }
        }

        private TimetableType _Type;
        public TimetableType Type
        {
            get { return _Type; }
            set { SetField(ref _Type, value, nameof(Type)); }
        }

        private DateTime _Date;
        public DateTime Date
        {
            get { return _Date; }
            set { SetField(ref _Date, value, nameof(Date)); }
        }

        private string _Topic;
        /// <summary>
        /// Description of the timetable item
        /// </summary>
        public string Topic
        {
            get { return _Topic; }
            set { SetField(ref _Topic, value, nameof(Topic)); }
        }

        private string _Notes;
        public string Notes
        {
            get { return _Notes; }
            set { SetField(ref _Notes, value, nameof(Notes)); }
        }

        /// <summary>
        /// TeacherId and Teacher are stored separately; setting one does not set or check the
        /// other.
        /// </summary>
        private int? _TeacherId;
        public int? TeacherId
        {
            get { return _TeacherId; }
            set { SetField(ref _TeacherId, value, nameof(TeacherId)); }
        }

        private Teacher _Teacher;
        public Teacher Teacher
        {
            get { return _Teacher; }
            set { SetField(ref _Teacher, value, nameof(Teacher)); }
        }

        private List<TimetableItemPupil> _Pupils;
        public List<TimetableItemPupil> Pupils
        {
            get { return _Pupils; }
            set { SetField(ref _Pupils, value, nameof(Pupils)); }
        }

        /// <summary>
        /// 1. Oznaceni jsou jen skuteci zaci, kteri jsou v aktivni trida
        /// 2. Nesmi obsahovat zaky bez ID (list se pouzil na statistiku)
        /// </summary>
        private List<TimetableItemPupil> _ActivePupils;
        public List<TimetableItemPupil> ActivePupils
        {
            get { return _ActivePupils; }
            set { SetField(ref _ActivePupils, value, nameof(ActivePupils)); }
        }

        /// <summary>
        /// Jsou pritomni
        /// </summary>
        private List<TimetableItemPupil> _PresentPupils;
        public List<TimetableItemPupil> PresentPupils
        {
            get { return _PresentPupils; }
            set { SetField(ref _PresentPupils, value, nameof(PresentPupils)); }
        }

        private string _ItemName;
        /// <summary>
        /// Item name depend on TimetableType
        /// </summary>
        public string ItemName
        {
            get { return _ItemName; }
            set { SetField(ref _ItemName, value, nameof(ItemName)); }
        }

        private string _VideoConferenceLink;
        public string VideoConferenceLink
        {
            get { return _VideoConferenceLink; }
            set { SetField(ref _VideoConferenceLink, value, nameof(VideoConferenceLink)); }
        }

        /// <summary>
        /// IsVideoConferenceTypeCustom and IsVideoConferenceTypeST are two independent flags; this
        /// class does not keep them in step with each other or with VideoConferenceLink.
        /// </summary>
        private bool _IsVideoConferenceTypeCustom;
        public bool IsVideoConferenceTypeCustom
        {
            get { return _IsVideoConferenceTypeCustom; }
            set { SetField(ref _IsVideoConferenceTypeCustom, value, nameof(IsVideoConferenceTypeCustom)); }
        }

        private bool _IsVideoConferenceTypeST;
        public bool IsVideoConferenceTypeST
        {
            get { return _IsVideoConferenceTypeST; }
            set { SetField(ref _IsVideoConferenceTypeST, value, nameof(IsVideoConferenceTypeST)); }
        }

        private bool _IsVisibleAreAllAbsent;
        public bool IsVisibleAreAllAbsent
        {
            get { return _IsVisibleAreAllAbsent; }
            set { SetField(ref _IsVisibleAreAllAbsent, value, nameof(IsVisibleAreAllAbsent)); }
        }

        private bool _AreAllAbsent;
        public bool AreAllAbsent
        {
            get { return _AreAllAbsent; }
            // Each set runs the whole body, even when the value does not change, because the
            // result of SetField is not checked.
            set 
            { 
                SetField(ref _AreAllAbsent, value, nameof(AreAllAbsent));

                // Only a true value touches the pupils; setting false leaves each pupil's
                // IsPresent and IsOnline as they are. If Pupils is null or empty, the loop is
                // skipped.
                if (_AreAllAbsent && Pupils?.Any() == true)
                {
                    foreach (TimetableItemPupil pup in Pupils)
                    {
                        // Each assignment runs the pupil's own setter, so IsPresentChanged fires
                        // once per pupil. IsOnline set to false does not change IsPresent, since
                        // only a true IsOnline forces presence.
                        pup.IsPresent = false;
                        pup.IsOnline = false;
                    }
                }

                // Invoked after the pupils are updated, on every set, whether the value became
                // true or false.
                TrackAreAllAbsent?.Invoke();
            }
        }

        /// <summary>
        /// This is a public field, not an event. Assigning it with = replaces any earlier listener,
        /// and null means nothing is notified.
        /// </summary>
        public Action TrackAreAllAbsent;

        /// <summary>
        /// IsCanceledVisible and IsCanceled are separate flags; neither is derived from the other
        /// here.
        /// </summary>
        private bool _IsCanceledVisible;
        public bool IsCanceledVisible
        {
            get { return _IsCanceledVisible; }
            set { SetField(ref _IsCanceledVisible, value, nameof(IsCanceledVisible)); }
        }

        private bool _IsCanceled;
        public bool IsCanceled
        {
            get { return _IsCanceled; }
            set { SetField(ref _IsCanceled, value, nameof(IsCanceled)); }
        }

        /// <summary>
        /// Nullable auto-property, so setting it makes no SetField call.
        /// </summary>
        public int? CourseLessonID { get; set; }

        /// <summary>
        /// IsHomeworkDeadline is a separate flag. HomeworkDeadline is a non-nullable DateTime that
        /// holds default(DateTime) until assigned.
        /// </summary>
        private bool _IsHomeworkDeadline;
        public bool IsHomeworkDeadline
        {
            get { return _IsHomeworkDeadline; }
            set { SetField(ref _IsHomeworkDeadline, value, nameof(IsHomeworkDeadline)); }
        }

        private DateTime _HomeworkDeadline;
        public DateTime HomeworkDeadline
        {
            get { return _HomeworkDeadline; }
            set { SetField(ref _HomeworkDeadline, value, nameof(HomeworkDeadline)); }
        }
    }
}
