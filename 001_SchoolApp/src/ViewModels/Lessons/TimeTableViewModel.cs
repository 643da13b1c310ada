/*
 * Loads the timetable for the selected pupil, class or teacher and date, and turns the service
 * models into sorted display rows with icons. When a row is tapped, it opens an edit page or a
 * read-only page for homework and plan entries. The base class's hooks (onPupilFetched,
 * onPupilChanged) feed into filterTimetableList. Each service callback then goes through
 * RefreshData into changeSelectedDayTimetableList. Two pieces of state span calls:
 * popupSelectedDate is set before a page is pushed and restored by onPupilFetched, and the pending
 * ID and type from OpenTimetable are consumed after the next successful load.
 */
using SchoolApp.ViewModels.Lessons;
using FreshMvvm;
using SchoolApp.Base;
using SchoolApp.Base.Helpers;
using SchoolApp.Models;
using SchoolApp.Navigation;
using SchoolApp.RestService;
using SchoolApp.ViewModels.Files;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;
using FreshTinyIoC;
using System.Linq;
using SchoolApp.Resx;
using SchoolApp.Base.RestService;
using SchoolApp.Services.Appflows;
using Syncfusion.SfPopupLayout.XForms;
using Acr.UserDialogs;
using SchoolApp.Synchronization;
using SchoolApp.Shared.Models;

namespace SchoolApp.ViewModels.Lessons
{
    /// <summary>
    /// TimeTableViewModel
    /// </summary>
    public class TimeTableViewModel : BaseTimeTableViewModel
    {
        // Private Properties
        int? _openTimetableID { get; set; }
        /// <summary>
        /// Holds a pending request from OpenTimetable together with the ID above. Both must be
        /// non-null for filterTimetableList to search for the entry, and both are cleared only once
        /// that entry is found and opened.
        /// </summary>
        int? _openTimetableType { get; set; }
        #region overrides
        /// <summary>
        /// Teachers and admins may switch between pupil, class and teacher timetables. Every other
        /// user group gets the pupil filter only.
        /// </summary>
        protected override List<FilterType> FetchTypes
        {
            get
            {
                if (this.UserGroup == UserGroupType.Teacher || this.UserGroup == UserGroupType.Admin)
                {
                    return new List<FilterType> { FilterType.Pupil, FilterType.Class, FilterType.Teacher };
                }
                return new List<FilterType> { FilterType.Pupil };
            }
        }

        /// <summary>
        /// If a date was kept when an entry was opened, it is restored once and then cleared, so
        /// the next fetch falls back to GetFirstDate. It also sets HasViewRight, which the
        /// read-only branch of SelectTimetable checks.
        /// </summary>
        protected override Task onPupilFetched()
        {
            if (this.popupSelectedDate == null)
            {
                this.SelectedDate = this.GetFirstDate();
            }
            else
            {
                this.SelectedDate = this.popupSelectedDate.Value;
                this.popupSelectedDate = null;
            }
            this.HasViewRight = this.HasRight(Right.VIEW_TIMETABLE);
            return Task.CompletedTask;
        }
        /// <summary>
        /// The initial flag is passed on so that, when payment is required, the first load leaves
        /// the list alone instead of clearing it.
        /// </summary>
        protected override async Task onPupilChanged(bool initial)
        {
            await filterTimetableList(initial);
        }
        #endregion
        #region properties

        Timetable _SelectedItem;
        /// <summary>
        /// After handling a non-null value, the setter resets itself to null. That clears the list
        /// selection so the same row can be tapped again. The inner assignment of null passes the
        /// null check, which ends the recursion.
        /// </summary>
        public Timetable SelectedItem
        {
            get => _SelectedItem;
            set
            {
                _SelectedItem = value;
                this.RaisePropertyChanged("SelectedItem");
                if (SelectedItem != null)
                {
                    SelectedItemChanged(SelectedItem);
                    SelectedItem = null;
                }
            }
        }
        #endregion

        /// <summary>
        /// An async void wrapper lets the property setter start navigation without awaiting it. The
        /// setter therefore resets SelectedItem before the page push finishes.
        /// </summary>
        private async void SelectedItemChanged(Timetable item)
        {
            await SelectTimetable(item);
        }
        /// <summary>
        /// Editing requires the EDIT_CLASS_TIMETABLE right, the teacher filter and a verified
        /// connection. If the connection check fails, nothing opens and the code does not fall back
        /// to the read-only page. Only homework and plan entries lead anywhere; other types are
        /// ignored in both branches.
        /// </summary>
        private async Task SelectTimetable (Timetable item)
        {
            if (item != null)
            {
                if (this.HasRight(Right.EDIT_CLASS_TIMETABLE) && SelectedFilter.SelectedType == FilterType.Teacher)
                {
                    if (RestServiceClient.VerifyConnection(ConnectionMissingAction.ConnectionMessage, true, "TimetableItemView"))
                    {
                        if (item.TimetableType == TimetableType.Homework)
                        {
                            // The entry's date is stored so that onPupilFetched selects it again
                            // instead of the first date.
                            popupSelectedDate = item.Date;
                            await CoreMethods.PushPageModel<TimetableItemEditViewModel>(new TimetableItem
                            {
                                Id = item.Id,
                                ItemName = item.Name,
                                Type = TimetableType.Homework
                            }, false, true);
                        }
                        if (item.TimetableType == TimetableType.Plan)
                        {
                            popupSelectedDate = item.Date;
                            await CoreMethods.PushPageModel<TimetableItemEditViewModel>(new TimetableItem
                            {
                                Id = item.Id,
                                ItemName = item.Name,
                                Type = TimetableType.Plan
                            }, false, true);
                        }
                    }
                }
                else if (this.HasViewRight)
                {
                    // The pupil ID is sent only when the pupil filter is active; for class or
                    // teacher filters it is 0.
                    int pupilID = SelectedFilter.SelectedType == FilterType.Pupil ? SelectedFilter.SelectedID : 0;
                    if (item.TimetableType == TimetableType.Homework || item.TimetableType == TimetableType.Plan)
                    {
                        popupSelectedDate = item.Date;
                        await CoreMethods.PushPageModel<TimetableItemViewModel>(new TimetableItemViewModelInitData
                        {
                            TimetableItem = new SchoolApp.Models.TimetableItemView
                            {
                                Id = item.Id,
                                ItemName = item.Name,
                                Type = item.TimetableType
                            },
                            PupilID = pupilID
                        }, false, true);
                    }
                }

            }
        }

        public void OpenTimetable(int timetableId, int timetableType)
        {
         this._openTimetableID = timetableId;
            this._openTimetableType = timetableType;
        }
        /// <summary>
        /// The list is nulled before loading so no rows from the previous filter or week remain.
        /// Each service call delivers its result through a callback. A null result leaves the list
        /// empty and still refreshes the day view.
        /// </summary>
        protected async override Task filterTimetableList(bool initial)
        {
            if (SelectedFilter != null)
            {
                NotFilteredItems = null;
                switch (SelectedFilter.SelectedType)
                {
                    case FilterType.Class:
                        await FreshMvvm.FreshIOC.Container.Resolve<ITimetableService>().GetClassTimetable(SelectedFilter.SelectedID, SelectedDate, (timetable) =>
                        {
                            if (timetable != null)
                            {
                                RefreshData(timetable);
                            }
                            else
                            {
                                NotFilteredItems?.Clear();
                                changeSelectedDayTimetableList();

                            }
                        });
                        break;
                    case FilterType.Pupil:
                        // When payment is required, no service call is made. Later calls refresh
                        // the day view with no items, while the initial call does nothing.
                        if (this.RequirePayment)
                        {
                            if (!initial)
                            {
                                NotFilteredItems?.Clear();
                                changeSelectedDayTimetableList();
                            }
                        }
                        else
                            await FreshMvvm.FreshIOC.Container.Resolve<ITimetableService>().GetPupilTimetable(SelectedFilter.SelectedID, SelectedDate, (timetable) =>
                            {
                                if (timetable != null)
                                {
                                    RefreshData(timetable);
                                }
                                else
                                {
                                    NotFilteredItems?.Clear();
                                    changeSelectedDayTimetableList();

                                }
                            });
                        break;

                    case FilterType.Teacher:
                        await FreshMvvm.FreshIOC.Container.Resolve<ITimetableService>().GetTeacherTimetable((SelectedFilter.SelectedID), SelectedDate, (timetable) =>
                        {
                            if (timetable != null)
                            {
                                RefreshData(timetable);
                            }
                            else
                            {
                                NotFilteredItems?.Clear();
                                changeSelectedDayTimetableList();
                            }
                        });
                        break;
                }
                // Records the week that was loaded, computed from SelectedDate with Monday as the
                // first day. For example, a Wednesday selection records the boundaries of the week
                // starting that Monday.
                LastFilteredWeek = new Tuple<DateTime, DateTime>(SchoolApp.Base.Helpers.DatetimeHelper.StartOfWeek(SelectedDate, DayOfWeek.Monday), SchoolApp.Base.Helpers.DatetimeHelper.EndOfWeek(SelectedDate, DayOfWeek.Monday));
                // Searches the rows just loaded for the requested ID and numeric type. If the
                // entry is not in this week's data, the pending values stay set and are tried
                // again on the next load.
                if (_openTimetableID != null && _openTimetableType != null)
                {
                    var item = NotFilteredItems?.FirstOrDefault(x => x.Id == _openTimetableID && (int)x.TimetableType == _openTimetableType);
                    if (item != null)
                    {
                        await this.SelectTimetable(item);
                        _openTimetableID = null;
                        _openTimetableType = null;
                    }
                }
            }
        }
        /// <summary>
        /// Rows are ordered by start time, then by !IsHidden. Because false sorts before true,
        /// hidden rows come first among equal start times: of two 08:00 entries, the hidden one is
        /// listed first.
        /// </summary>
        private void RefreshData(List<TimetableModel> timetables)
        {
            NotFilteredItems = timetables
                                    .OrderBy(x => x.StartTime)
                                    .ThenBy(x => !x.IsHidden)
                                    .Select(x =>
                                    {
                                        // An empty or null place becomes a single space on
                                        // platforms other than Android. On Android the original
                                        // value is kept.
                                        var result = new Timetable
                                        {
                                            Id = x.ID,
                                            Name = x.Name,
                                            Date = x.Date,
                                            Place = !string.IsNullOrEmpty(x.Place) ? x.Place : Device.RuntimePlatform == "Android" ? x.Place : " ",
                                            EndTime = x.EndTime,
                                            StartTime = x.StartTime,
                                            ClassId = x.ClassID,
                                            TimetableType = x.TimetableType,
                                            IsHidden = x.IsHidden
                                        };
                                        // Icons are added in a fixed order: notes, photo, mark,
                                        // then attendance. Any of them may be absent, so the list
                                        // can be empty.
                                        result.Icons = new List<TimetableIcon>();
                                        if (x.HasNotes)
                                        {
                                            result.Icons.Add(new TimetableIcon
                                            {
                                                Icon = new FileImageSource { File = "Document" }
                                            });

                                        }
                                        if (x.HasPhoto)
                                        {
                                            result.Icons.Add(new TimetableIcon
                                            {
                                                Icon = new FileImageSource { File = "Image_File" }
                                            });
                                        }
                                        // The mark is formatted with the invariant culture, so its
                                        // text does not change with the device locale.
                                        if (x.Mark != null)
                                        {
                                            result.Icons.Add(new TimetableIcon
                                            {
                                                Icon = new FileImageSource { File = "File" },
                                                Text = x.Mark.Value.ToString(CultureInfo.InvariantCulture)
                                            });
                                        }
                                        // Only confirmed attendance adds the check icon; false or
                                        // null adds nothing.
                                        if (x.IsPresent != null)
                                        {
                                            if ((bool)x.IsPresent)
                                            {
                                                result.Icons.Add(new TimetableIcon
                                                {
                                                    Icon = new FileImageSource { File = "Check_File" }
                                                });
                                            }
                                        }
                                        return result;
                                    }).ToList();
            // Rebuilds the visible day list from the freshly loaded week.
            changeSelectedDayTimetableList();


        }
    }
}
