/*
 * Loads the classes, selects one (the cached choice or the first), and fetches presence data for
 * that class and date through a service callback. It then builds editable pupil rows for the
 * selected day, with an optional leading "whole class" row. Rows are rebuilt from the held data
 * when the date moves within the loaded week; a date outside that week triggers a new fetch.
 * Saving sends the day's marks and also writes them into the held week data. Init must run before
 * ViewIsAppearing, because the latter relies on the settings and flags it reads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Localization;
using SchoolApp.Base.Popups;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Models.PickerModels;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace SchoolApp.ViewModels.PupilPresence
{
    public class PupilPresenceEditViewModel : BasePageModel
    {
        #region Properties
        /// <summary>
        /// Rows shown for the selected day; when editable, the first row is the whole-class row
        /// with PupilId -1, which every count and save skips by filtering on PupilId &gt; 0.
        /// </summary>
        private ObservableCollection<PupilPresenceEdit> _Items;
        public ObservableCollection<PupilPresenceEdit> Items
        {
            get
            {
                return _Items;
            }
            set
            {
                _Items = value;
                RaisePropertyChanged("Items");
            }
        }

        private bool _IsVisibleAreAllAbsent;
        public bool IsVisibleAreAllAbsent
        {
            get
            {
                return _IsVisibleAreAllAbsent;
            }
            set
            {
                _IsVisibleAreAllAbsent = value;
                RaisePropertyChanged("IsVisibleAreAllAbsent");
            }
        }

        private bool _AreAllAbsent;
        public bool AreAllAbsent
        {
            get
            {
                return _AreAllAbsent;
            }
            // Turning the flag on marks every row, the whole-class row included, as not present;
            // turning it off leaves the rows as they are. TrackAreAllAbsent runs last, so it sees
            // the updated rows.
            set
            {
                _AreAllAbsent = value;
                RaisePropertyChanged("AreAllAbsent");
                if (_AreAllAbsent)
                {
                    if (Items?.Any() == true)
                    {
                        foreach (var item in Items)
                        {
                            item.IsPresent = false;
                        }
                    }
                }
                TrackAreAllAbsent?.Invoke();
            }
        }

        private int _PupilPresenceCount;   
        public int PupilPresenceCount
        {
            get
            {
                return _PupilPresenceCount;
            }
            set
            {
                _PupilPresenceCount = value;
                RaisePropertyChanged("PupilPresenceCount");
            }
        }

        private bool _IsEditable;
        public bool IsEditable
        {
            get
            {
                return _IsEditable;
            }
            set
            {
                _IsEditable = value;
                RaisePropertyChanged("IsEditable");
            }
        }

        private List<SimpleInfo> _AbsenceTypes;
        public List<SimpleInfo> AbsenceTypes
        {
            get
            {
                return _AbsenceTypes;
            }
            set
            {
                _AbsenceTypes = value;
                RaisePropertyChanged("AbsenceTypes");
            }
        }

        /// <summary>
        /// Data for the class and week last fetched; day switches inside that week read from it
        /// instead of calling the service.
        /// </summary>
        private PupilPresenceData _PupilPresenceData;
        private SelectedFilter SelectedFilter;
        private List<ClassModel> classModels;
        private List<PersonPhotoModel> _PupilPhoto;
        /// <summary>
        /// Last known state of the whole-class row; its handler compares against it so it only
        /// pushes a value to all pupils when that row's state really changed.
        /// </summary>
        private bool allIsPresent;
        #endregion

        #region ViewModel LifeCycle
        /// <summary>
        /// Null while rows are being rebuilt, so resetting AreAllAbsent from loaded data does not
        /// enable saving; reassigned after a non-holiday rebuild so that a later switch to
        /// all-absent enables the save button.
        /// </summary>
        private Action TrackAreAllAbsent;
        private bool _IsInitialized;
        /// <summary>
        /// Resets rows and flags and reads the school settings once; the numbering, photo and
        /// day-to-lesson sync flags fall back to false when their settings sections are missing.
        /// </summary>
        public override void Init(object initData)
        {
            Items = new ObservableCollection<PupilPresenceEdit>();
            AreAllAbsent = false;
            IsVisibleAreAllAbsent = false;
            
            base.Init(initData);
            FilterModel = new ItemFilterPickerModel();
            var settings = ServiceHelper.GetService<ISession>().School.SchoolSettings;
            TimetableSettings = settings.TimetableSettings;
            _ShowPupilNumbering = settings?.PersonSettings?.ShowPupilNumbering ?? false;
            _ShowPupilPhoto = settings?.PersonSettings?.ShowPupilPhoto ?? false;
            _SynchronizeDayPresenceToLessons = settings?.EducationSettings?.SynchronizeDayPresenceToLessons ?? false;
            AbsenceTypes = new List<SimpleInfo>();
        }

        /// <summary>
        /// Loads everything only on the first appearance; _IsInitialized is set even when no
        /// classes came back, so later appearances do not retry.
        /// </summary>
        public override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            if (!_IsInitialized)
            {
                using (new BusyHelper(this, ResourceStrings.View_Loading))
                {
                    SelectedFilter = await CacheManager.Instance.GetClassSelectedFilter();
                    var classes = await ServiceHelper.GetService<IClassService>().GetAll();

                    if (classes != null && classes.Any())
                    {
                        classModels = classes;

                        var pickerItems = classModels.Select(x => new ItemModel
                        {
                            ItemID = x.ID,
                            ItemName = x.Name,
                            FilterType = FilterType.None
                        }).ToList();

                        // If the cached filter names a class that is still in the list, that class
                        // stays selected; otherwise the first class is taken, e.g. a cached ID no
                        // longer returned by the service falls back to pickerItems[0].
                        ItemModel selectedItem = SelectedFilter != null && pickerItems.Any(x => x.ItemID == SelectedFilter.SelectedID) ? pickerItems.First(x => x.ItemID == SelectedFilter.SelectedID) : pickerItems[0];
                        SelectedFilter = new SelectedFilter
                        {
                            SelectedID = selectedItem.ItemID,
                            SelectedType = selectedItem.FilterType
                        };
                        ((ItemFilterPickerModel)FilterModel).Init(pickerItems, selectedItem, LocalizationHelper.Class, LocalizationHelper.Classes, applySelection);
                        // Stores the resolved choice so the next opening starts on the same class.
                        CacheManager.Instance.SetClassSelectedFilter(SelectedFilter);
                        // Photos are fetched once per load and only when the photo setting is on;
                        // changeSelectedDayList matches them to pupils by ID.
                        _PupilPhoto = _ShowPupilPhoto ? await ServiceHelper.GetService<IPupilService>().GetPupilPhoto() : null;
                        // Setting the date first matters: filterList fetches for SelectedDate.
                        // Because no week data is held yet, the setter's rebuild only clears the
                        // rows and records the week.
                        SelectedDate = GetFirstDate();
                        await filterList();
                    }
                }
                _IsInitialized = true;
            }
        }
        #endregion

        #region Data operations
        /// <summary>
        /// Does nothing without a selected class. The service hands the result to the callback:
        /// non-null data replaces the held week, sets editability and rebuilds the rows, while null
        /// clears the rows and hides the all-absent switch.
        /// </summary>
        private async Task filterList()
        {
            if (SelectedFilter != null)
            {
                await ServiceHelper.GetService<IPupilPresence2Service>().GetPupilPresence(SelectedFilter.SelectedID, SelectedDate, (PupilPresenceData data) =>
                {
                    if (data != null)
                    {
                        _PupilPresenceData = data;
                        IsEditable = _PupilPresenceData.CanEdit;
                        // Absence types are filled only once, from the first data that has them,
                        // and are then kept across class and week changes.
                        if (AbsenceTypes == null || !AbsenceTypes.Any())
                        {
                            AbsenceTypes = _PupilPresenceData.AbsenceTypes?.Select(x => new SimpleInfo() { Id = x.ID, Name = x.Name}).ToList() ?? new List<SimpleInfo>();
                        }
                        changeSelectedDayList();
                    }
                    else
                    {
                        _PupilPresenceData = null;
                        if (Items == null)
                        {
                            Items = new ObservableCollection<PupilPresenceEdit>();
                        }
                        else
                        {
                            Items.Clear();
                        }
                        AreAllAbsent = false;
                        IsVisibleAreAllAbsent = false;
                    }
                });
            }
        }

        /// <summary>
        /// Called by the class picker; reselecting the current class is ignored. The choice is
        /// cached only after the fetch has been awaited.
        /// </summary>
        private async Task applySelection(ItemModel item)
        {
            if (SelectedFilter.SelectedType != item.FilterType || SelectedFilter.SelectedID != item.ItemID)
            {
                SelectedFilter = new SelectedFilter
                {
                    SelectedID = item.ItemID,
                    SelectedType = item.FilterType
                };
                await filterList();
                CacheManager.Instance.SetClassSelectedFilter(SelectedFilter);
            }
        }
        #endregion

        /// <summary>
        /// With day-to-lesson sync on, a popup asks how to rewrite lesson presence and calls the
        /// two-argument overload with the answer; otherwise only the selected day is saved, without
        /// hidden rooms.
        /// </summary>
        protected override async void OnSave()
        {
            if (_SynchronizeDayPresenceToLessons)
            {
                await PopupPageNavigation.NavigateAsync(new PresenceRewritePopupPage(new PresenceRewriteViewModel(OnSave)));
            }
            else
            {
                await OnSave(PresenceRewriteType.OnlySelected, false);
            }
        }

        /// <summary>
        /// Disables saving while the request runs; any later row change re-enables it through the
        /// OnChanged handlers attached below.
        /// </summary>
        private async Task OnSave(PresenceRewriteType rewriteType, bool includeHiddenRooms)
        {
            using (var loading = UserDialogs.Instance.Loading(ResourceStrings.Saving, maskType: MaskType.Black))
            {
                IsSaveButtonEnabled = false;
                var model = new PupilPresenceSaveData
                {
                    DateString = SelectedDate.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture),
                    PupilPresenceList = new List<PresenceModel>(),
                    RewriteType = rewriteType,
                    AreAllAbsent = AreAllAbsent,
                    IncludeHiddenRooms = includeHiddenRooms
                };
                
                // Skips the whole-class row, which has PupilId -1 and is not a pupil.
                var pupilPresence = Items.Where(x => x.PupilId > 0);
                foreach (var item in pupilPresence)
                {
                    model.PupilPresenceList.Add(new PresenceModel
                    {
                        Day = SelectedDate,
                        Comment = item.Comment,
                        IsPresent = item.IsPresent,
                        PupilID = item.PupilId,
                        AbsenceType = item.AbsenceType?.Id ?? 0
                    });
                    item.TrackChanges = true;
                    item.OnChanged = new Action(() =>
                    {
                        IsSaveButtonEnabled = true;
                    });
                    // Mirrors the saved marks into the loaded week's data, so moving to another
                    // day of the same week and back shows them without a refetch. The comment,
                    // present flag and absence type are copied here.
                    var presence = _PupilPresenceData.PupilPresenceList.FirstOrDefault(x => x.PupilID == item.PupilId && x.Day == SelectedDate.Date);
                    if (presence == null)
                    {
                        presence = new PresenceModel
                        {
                            Day = SelectedDate.Date,
                            PupilID = item.PupilId
                        };
                        _PupilPresenceData.PupilPresenceList.Add(presence);
                    }
                    presence.Comment = item.Comment;
                    presence.IsPresent = item.IsPresent;
                    presence.AbsenceType = item.AbsenceType?.Id ?? 0;
                }
                // Sent after the held data has been updated, for the selected class and the date
                // without its time of day.
                await ServiceHelper.GetService<IPupilPresence2Service>().SavePupilPresence(model, SelectedFilter.SelectedID, SelectedDate.Date);
            }
        }
        #region Public Properties
        private DateTime _SelectedDate;
        /// <summary>
        /// Only a real change runs the week check and the row rebuild; assigning the same date just
        /// raises the property change.
        /// </summary>
        public DateTime SelectedDate
        {
            get
            {
                return _SelectedDate;
            }
            set
            {
                var diff = _SelectedDate != value;
                _SelectedDate = value;
                RaisePropertyChanged("SelectedDate");
                if (diff)
                {
                    selectedDateChanged();
                    changeSelectedDayList();
                }
            }
        }

        /// <summary>
        /// Each read creates a new Command instance.
        /// </summary>
        public ICommand PreviousDayCommand
        {
            get
            {
                return new Command(OnPreviousDay);
            }
        }

        public ICommand NextDayCommand
        {
            get
            {
                return new Command(OnNextDay);
            }
        }

        public ICommand EditCommentCommand
        {
            get
            {
                return new Command<PupilPresenceEdit>(OnEditComment);
            }
        }
        #endregion

        #region Protected properties
        /// <summary>
        /// Hold last filtered week.
        /// </summary>
        protected Tuple<DateTime, DateTime> LastFilteredWeek
        {
            get;
            set;
        }

        private SchoolTimetableSettings TimetableSettings
        {
            get;
            set;
        }
        #endregion

        #region DataOperation
        /// <summary>
        /// Refetches only when the new date falls outside the week recorded by the last rebuild;
        /// with no week recorded yet it does nothing. The caller then runs changeSelectedDayList on
        /// the data already held, and the fetch callback calls it again once new data arrives.
        /// </summary>
        private async void selectedDateChanged()
        {
            if (LastFilteredWeek != null)
            {
                if (SelectedDate < LastFilteredWeek.Item1 || SelectedDate > LastFilteredWeek.Item2)
                {
                    using (new BusyHelper(this, ResourceStrings.View_Loading))
                    {
                        await filterList();
                    }
                }
            }
        }

        private bool _ShowPupilNumbering;
        private bool _ShowPupilPhoto;
        private bool _SynchronizeDayPresenceToLessons;
        /// <summary>
        /// Rebuilds Items for SelectedDate from _PupilPresenceData and sets the related flags: a
        /// holiday gives an empty list with the holiday text, missing data gives an empty list, and
        /// otherwise there is one row per pupil plus the optional whole-class row. In every case
        /// the current Monday-based week is recorded afterwards.
        /// </summary>
        protected void changeSelectedDayList()
        {
            TrackAreAllAbsent = null;
            if (_PupilPresenceData != null)
            {
                var holidays = _PupilPresenceData.Holidays;
                // No holiday list counts as "not a holiday".
                if (!(holidays?.Contains(SelectedDate.Date) ?? false))
                {
                    // The counter advances inside the Select lambda, and ToList walks pupils in
                    // name order, so three pupils become "1. …", "2. …" and "3. …" alphabetically.
                    int index = 1;
                    var liter = _PupilPresenceData.PupilList.OrderBy(x => x.FullName).Select(x =>
                     {
                         // A pupil with no record for the day gets IsPresent false, an empty
                         // comment, and the absence type whose Id is 0, or null when there is
                         // none.
                         var presence = _PupilPresenceData.PupilPresenceList.FirstOrDefault(p => p.Day == SelectedDate.Date && p.PupilID == x.ID);
                         var photo = _PupilPhoto?.FirstOrDefault(p => p.ID == x.ID);
                         var fullName = _ShowPupilNumbering ? $"{index++}. {x.FullName}" : x.FullName;
                         var avatar = Avatar.GetAvatar(photo != null ? x.FullName : null, photo?.Photo?.PreviewStorageURL, photo?.Photo?.StorageURL, fullName);
                         // When photos are off, the avatar is still built from the name but its
                         // photo is hidden.
                         if (!_ShowPupilPhoto)
                         {
                             avatar = avatar.HidePhoto();
                         }
                         return new PupilPresenceEdit
                         {
                             PupilId = x.ID,
                             PupilFullName = fullName,
                             Avatar = avatar,
                             IsPresent = presence?.IsPresent ?? false,
                             Comment = presence?.Comment ?? "",
                             AbsenceType = AbsenceTypes.FirstOrDefault(a => a.Id == (presence?.AbsenceType ?? 0)),
                             IsPresentChanged = item =>
                             {
                                 // Recounts present pupils, excluding the whole-class row, and
                                 // marking anyone present clears the all-absent flag.
                                 PupilPresenceCount = Items.Where(j => j.PupilId > 0).Count(l => l.IsPresent);
                                 if (item.IsPresent)
                                 {
                                     AreAllAbsent = false;
                                 }
                             },
                         };
                     }).ToList();

                    // The whole-class row exists only when the data allows editing. It starts as
                    // present only if every pupil is present; with no pupils, All returns true.
                    if (IsEditable)
                    {
                        var allItem = new PupilPresenceEdit
                        {
                            IsPresent = liter.All(x => x.IsPresent),
                            PupilId = -1,
                            Avatar = Avatar.GetAvatar(LocalizationHelper.AllClass, null, null).HidePhoto(),
                            PupilFullName = LocalizationHelper.AllClass,
                        };
                        allIsPresent = allItem.IsPresent;
                        allItem.IsPresentChanged = item =>
                        {
                            // Copies the whole-class state to every pupil only when that row
                            // itself changed away from the last known state; updating allIsPresent
                            // first keeps repeat notifications for the same value from propagating
                            // again.
                            if (item.PupilId == -1 && allIsPresent != allItem.IsPresent)
                            {
                                allIsPresent = allItem.IsPresent;
                                foreach (var pupil in Items.Where(x => x.PupilId > 0))
                                {
                                    pupil.IsPresent = item.IsPresent;
                                }
                            }
                            PupilPresenceCount = Items.Where(x => x.PupilId > 0).Count(x => x.IsPresent);
                            if (item.IsPresent)
                            {
                                AreAllAbsent = false;
                            }
                        };
                        liter.Insert(0, allItem);
                    }
                    // The save button is turned off right after a rebuild, and TrackChanges and
                    // OnChanged are attached only after every row has its loaded values.
                    IsSaveButtonEnabled = false;
                    PupilPresenceCount = liter.Where(x => x.PupilId > 0).Count(x => x.IsPresent);
                    liter.ForEach(x =>
                    {
                        x.TrackChanges = true;
                        x.OnChanged = new Action(() =>
                        {
                            IsSaveButtonEnabled = true;
                        });
                    });
                    if (Items == null)
                    {
                        Items = new ObservableCollection<PupilPresenceEdit>(liter);
                    }
                    else
                    {
                        Items.Clear();
                        foreach (var item in liter)
                        {
                            Items.Add(item);
                        }
                    }
                    IsEmpty = false;
                    // The day-level all-absent flag comes from the day's record; a missing record
                    // or missing day list yields false.
                    var min = _PupilPresenceData.PupilPresenceDays?.Where(x => x.Day == SelectedDate.Date)?.FirstOrDefault()?.AreAllAbsent;
                    AreAllAbsent = min.GetValueOrDefault();
                    IsVisibleAreAllAbsent = Items.Any();
                    // Attached after AreAllAbsent has been restored from the data, so only later
                    // switches to all-absent enable saving.
                    TrackAreAllAbsent = () =>
                    {
                        if (AreAllAbsent)
                        {
                            IsSaveButtonEnabled = true;
                        }
                    };
                }
                else
                {
                    if (Items == null)
                    {
                        Items = new ObservableCollection<PupilPresenceEdit>();
                    }
                    else
                    {
                        Items.Clear();
                    }
                    // A holiday shows the holiday text in place of rows.
                    IsEmptyText = ResourceStrings.Holiday;
                    IsEmpty = true;
                    AreAllAbsent = false;
                    IsVisibleAreAllAbsent = false;
                }
            }
            else
            {
                if (Items == null)
                {
                    Items = new ObservableCollection<PupilPresenceEdit>();
                }
                else
                {
                    Items.Clear();
                }
                // With no data, the empty-state flag stays off and only the rows are cleared.
                IsEmpty = false;
                AreAllAbsent = false;
                IsVisibleAreAllAbsent = false;
            }
            // Recorded in every branch; selectedDateChanged compares the next date against this
            // range to decide whether to refetch.
            LastFilteredWeek = new Tuple<DateTime, DateTime>(SelectedDate.StartOfWeek(DayOfWeek.Monday), SelectedDate.EndOfWeek(DayOfWeek.Monday));
        }

        /// <summary>
        /// Steps back one day at a time for up to seven days, skipping days whose ToInt value
        /// exceeds GetTimetableLastDay for that date. If, for example, weekend days exceed the
        /// limit, moving back from Monday lands on the previous Friday. When no day qualifies, the
        /// date stays unchanged. The MinValue guard avoids AddDays(-1) going out of range.
        /// </summary>
        private void OnPreviousDay()
        {
            if (SelectedDate != DateTime.MinValue)
            {
                var newDate = SelectedDate;
                for (int i = 0; i < 7; i++)
                {
                    newDate = newDate.Date.AddDays(-1);
                    if (newDate.DayOfWeek.ToInt() <= TimetableSettings.GetTimetableLastDay(newDate))
                    {
                        SelectedDate = newDate;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of OnPreviousDay going forward, guarded at MaxValue so AddDays(1) stays in range.
        /// </summary>
        private void OnNextDay()
        {
            if (SelectedDate != DateTime.MaxValue)
            {
                var newDate = SelectedDate;
                for (int i = 0; i < 7; i++)
                {
                    newDate = newDate.Date.AddDays(1);
                    if (newDate.DayOfWeek.ToInt() <= TimetableSettings.GetTimetableLastDay(newDate))
                    {
                        SelectedDate = newDate;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// The popup's callback writes the edited text back into the row, and the next save sends
        /// the comment from there.
        /// </summary>
        private async void OnEditComment(PupilPresenceEdit model)
        {
            await PopupPageNavigation.NavigateAsync(new TextEditorPopupPage(new TextEditorViewModel(text =>
            {
                model.Comment = text;
            }, model.PupilFullName, ResourceStrings.Comment, ResourceStrings.InputComment, model.Comment, false)));
        }
        #endregion

        /// <summary>
        /// Uses today, time of day included, unless today is past the timetable's last day, in
        /// which case it returns the Monday of the following week. Lookups elsewhere use
        /// SelectedDate.Date, so the time part does not affect which records match.
        /// </summary>
        protected DateTime GetFirstDate()
        {
            var start = DateTime.Now;
            if (start.DayOfWeek.ToInt() > TimetableSettings.GetTimetableLastDay(start))
            {
                return start.StartOfWeek(DayOfWeek.Monday).AddDays(7);
            }
            return start;
        }
    }
}
