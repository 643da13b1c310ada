/*
 * Represents one pupil's row in a timetable entry's attendance: name, avatars, presence, online
 * state, mark, comment, lateness and selected homework or classwork. Setting IsPresent always
 * calls IsPresentChanged, and for the row with PupilId -1 it also calls IsPresentAllChanged.
 * Setting IsOnline to true sets IsPresent as well. The mark commands step Mark by the school's
 * mark interval, read from the session.
 */
using SchoolApp.Base;
using SchoolApp.Base.Session;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.ViewModels;
using SchoolApp.Shared.Models;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace SchoolApp.Models
{
    public class TimetableItemPupil : BaseEntityModel
    {
        private int _PupilId;
        /// <summary>
        /// Called with this pupil after every IsPresent set, even when the value is unchanged; it
        /// is assigned from outside.
        /// </summary>
        public Action<TimetableItemPupil> IsPresentChanged;
        /// <summary>
        /// For PupilId = -1 is Pupil All
        /// </summary>
        public int PupilId
        {
            get { return _PupilId; }
            set { SetField(ref _PupilId, value, nameof(PupilId)); }
        }

        private string _FullName;
        /// <summary>
        /// For PupilId = -1 is Pupil All
        /// </summary>
        public string FullName
        {
            get { return _FullName; }
            set { SetField(ref _FullName, value, nameof(FullName)); }
        }

        private string _PersonName;
        public string PersonName
        {
            get { return _PersonName; }
            set { SetField(ref _PersonName, value, nameof(PersonName)); }
        }

        private List<Avatar> _Avatar;
        public List<Avatar> Avatar
        {
            get { return _Avatar; }
            set { SetField(ref _Avatar, value, nameof(Avatar)); }
        }

        private bool _IsPresent;
        public bool IsPresent
        {
            get { return _IsPresent; }
            set 
            { 
                SetField(ref _IsPresent, value, nameof(IsPresent));
                IsPresentChanged?.Invoke(this);
                // Only the -1 row raises IsPresentAllChanged, after IsPresentChanged has already
                // run.
                if (PupilId == -1)
                {
                    IsPresentAllChanged?.Invoke(this);
                }
            }
        }

        public Action<TimetableItemPupil> IsPresentAllChanged;

        private bool _IsOnline;
        public bool IsOnline
        {
            get { return _IsOnline; }
            set 
            { 
                SetField(ref _IsOnline, value, nameof(IsOnline));

                //Pokud je zak pripojeny online, musi byt i oznacen jako pritomny
                if (_IsOnline)
                {
                    // Going through the IsPresent setter fires both presence callbacks. Setting
                    // IsOnline to false leaves IsPresent unchanged.
                    IsPresent = true;
                }
            }
        }

        private decimal _Mark;
        public decimal Mark
        {
            get { return _Mark; }
            set { SetField(ref _Mark, value, nameof(Mark)); }
        }

        private string _Comment;
        public string Comment
        {
            get { return _Comment; }
            set { SetField(ref _Comment, value, nameof(Comment)); }
        }

        private int _LatenessTime;
        /// <summary>
        /// Lateness in minuts
        /// </summary>
        public int LatenessTime
        {
            get { return _LatenessTime; }
            set { SetField(ref _LatenessTime, value, nameof(LatenessTime)); }
        }

        /// <summary>
        /// Each read of the property builds a new Command. The interval is fetched from the session
        /// when the command runs, and no bound is applied: Mark 2 with an interval of 0.5 becomes
        /// 1.5, and repeated decreases keep going below zero.
        /// </summary>
        public ICommand DecreaseMarkCommand => new Command(() => 
        { 
            Mark -= ServiceHelper.GetService<ISession>().School.SchoolSettings.TimetableSettings.SchoolMarkInterval; 
        });
        /// <summary>
        /// Works like DecreaseMarkCommand in the other direction: Mark 2 with an interval of 0.5
        /// becomes 2.5.
        /// </summary>
        public ICommand IncreaseMarkCommand => new Command(() => 
        { 
            Mark += ServiceHelper.GetService<ISession>().School.SchoolSettings.TimetableSettings.SchoolMarkInterval; 
        });

        public int? CourseHomeworkID { get; set; }
        public bool IsFirstElement { get; set; }

        /// <summary>
        /// Picks a drop-down height from App.ScreenHeight: a height of 800 or less gives 400, so
        /// 800 gives 400 and 801 gives 600.
        /// </summary>
        public int MaximumDropDownHeight
        {
            get
            {
                if (App.ScreenHeight <= 800)
                {
                    return 400;
                }
                else
                {
                    return 600;
                }
            }
        }

        /// <summary>
        /// SelectedHomework and CourseHomeworkID are set independently; this setter does not update
        /// the ID.
        /// </summary>
        private SimpleInfo _SelectedHomework;
        public SimpleInfo SelectedHomework
        {
            get { return _SelectedHomework; }
            set { SetField(ref _SelectedHomework, value, nameof(SelectedHomework)); }
        }

        public int? CourseClassworkID { get; set; }

        /// <summary>
        /// SelectedClasswork and CourseClassworkID are likewise set independently.
        /// </summary>
        private SimpleInfo _SelectedClasswork;
        public SimpleInfo SelectedClasswork
        {
            get { return _SelectedClasswork; }
            set { SetField(ref _SelectedClasswork, value, nameof(SelectedClasswork)); }
        }

        private string _Homework;
        public string Homework
        {
            get { return _Homework; }
            set { SetField(ref _Homework, value, nameof(Homework)); }
        }
    }
}
