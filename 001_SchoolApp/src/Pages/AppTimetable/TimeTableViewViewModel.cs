/*
 * Loads one week of timetable entries for a selected pupil, class or teacher and shows them as a
 * sorted list. It adds icons and optional background images, and inserts a placeholder for each
 * day that has no entries. filterTimetableList picks the service call by filter type, and its
 * callback passes the data to RefreshData, which builds NotFilteredItems.
 * changeSelectedDayTimetableList then copies NotFilteredItems into Items and asks the view to
 * scroll. Tapping an entry goes through SelectTimetable, which saves the entry's date in
 * popupSelectedDate so that onPupilFetched can restore the week later. RefreshData depends on Init
 * having set the image height and timetable settings.
 */
using SchoolApp.Base;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.RestService;
using SchoolApp.Base.Services;
using SchoolApp.Base.Session;
using SchoolApp.Models;
using SchoolApp.Pages.Lessons;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Shared.Helpers;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using SchoolApp.ViewModels;
using SchoolApp.ViewModels.Lessons;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Input;
using TimetableItemViewModel = SchoolApp.ViewModels.Lessons.TimetableItemViewModel;

namespace SchoolApp.Pages.AppTimetable
{
    /// <summary>
    /// Turns timetable data from the service layer into the bound Items collection and handles
    /// opening a single entry, either from a tap or from OpenTimetable.
    /// </summary>
    public class TimeTableViewViewModel : BaseTimeTableViewModel
    {
        /// <summary>
        /// Set once in Init and copied onto every item that shows a background image, so that the
        /// image covers the hour and duration labels.
        /// </summary>
        private double _BackgroundImageHeight;
        /// <summary>
        /// Init falls back to a default instance when the session has no school or no settings, so
        /// this field is never null once Init has run.
        /// </summary>
        private SchoolTimetableSettings _TimetableSettings;

        /// <summary>
        /// Users who are not Teacher, Director or Administrator get only the Pupil filter. Staff
        /// without the TimetableLimitPupils right get the single Teacher filter, and staff with
        /// that right get AllTeachers instead. filterTimetableList has no case for AllTeachers, so
        /// choosing it loads nothing.
        /// </summary>
        protected override List<FilterType> FetchTypes
        {
            get
            {
                if (UserGroup != UserGroupType.Teacher
                    && UserGroup != UserGroupType.Director
                    && UserGroup != UserGroupType.Administrator)
                {
                    return new List<FilterType>()
                    {
                        FilterType.Pupil
                    };
                }

                if (!HasRight(Right.TimetableLimitPupils))
                {
                    return new List<FilterType>()
                    {
                        FilterType.Pupil,
                        FilterType.Class,
                        FilterType.Teacher
                    };
                }

                return new List<FilterType>()
                {
                    FilterType.Pupil,
                    FilterType.Class,
                    FilterType.AllTeachers
                };
            }
        }

        public bool ShowBackgroundImages { get; set; }

        /// <summary>
        /// Set by the view and called from changeSelectedDayTimetableList with the entry to bring
        /// into view. The call is skipped while this is null.
        /// </summary>
        public Action<Timetable> ScrollToTimetable;

        /// <summary>
        /// The getter builds a new Command each time it is read. It forwards to SelectTimetable,
        /// which ignores a null item.
        /// </summary>
        public ICommand SelectItemCommand => new Command<Timetable>(async item =>
        {
            await SelectTimetable(item);
        });

        /// <summary>
        /// When a detail page was opened from this list, the date saved at that moment becomes the
        /// selected date again, and it is cleared so that it is used only once. HasViewRight
        /// decides whether non-editing users can open entries at all.
        /// </summary>
        protected override Task onPupilFetched()
        {
            if (popupSelectedDate != null)
            {
                SelectedDate = popupSelectedDate.Value;
                popupSelectedDate = null;
            }

            HasViewRight = HasRight(Right.HomeworkView);
            return Task.CompletedTask;
        }

        public override void Init(object initData = null)
        {
            base.Init(initData);

            var boldFontFamily = "BoldFontFamily";
            var regularFontFamily = "RegularFontFamily";

            // Only the heights of the measured sample strings matter here. They are measured at
            // the screen width with the same sizes and fonts the hour and duration labels use.
            var hourTextSize = ServiceHelper.GetService<ITextMeterService>().MeasureTextSize("16:00", App.ScreenWidth, 16, boldFontFamily).Height;
            var durationTextSize = ServiceHelper.GetService<ITextMeterService>().MeasureTextSize("60", App.ScreenWidth, 12, regularFontFamily).Height;

            // The two label heights plus two 16-unit margins. For example, heights of 20 and 15
            // give 67.
            _BackgroundImageHeight = (hourTextSize + durationTextSize) + 16 + 16;

            _TimetableSettings = ServiceHelper.GetService<ISession>().School?.SchoolSettings?.TimetableSettings ?? new SchoolTimetableSettings();
        }

        /// <summary>
        /// A change of pupil or filter always reloads the whole week for the current SelectedDate.
        /// </summary>
        protected override async Task onPupilChanged(bool initial)
        {
            await filterTimetableList(initial);
        }

        /// <summary>
        /// The edit page opens only for users with the TimetableEdit right while the Teacher filter
        /// is active, and only if the connection check passes; otherwise the check shows its
        /// message and nothing opens. In both branches only Lesson and Event entries open a page,
        /// so other types and empty placeholders are ignored.
        /// </summary>
        private async Task SelectTimetable(Timetable item)
        {
            if (item != null)
            {
                if (HasRight(Right.TimetableEdit) && SelectedFilter.SelectedType == FilterType.Teacher)
                {
                    if (RestServiceClient.VerifyConnection(ConnectionMissingAction.ConnectionMessage, true, "TimetableItemView"))
                    {
                        if (item.TimetableType == TimetableType.Lesson)
                        {
                            popupSelectedDate = item.Date;
                            await PushPageModel<TimetableItemEditViewModel, TimetableItemEditPage>(new TimetableItemEditInitData()
                            {
                                TimetableItem = new Models.TimetableItem
                                {
                                    Id = item.Id,
                                    ItemName = item.Name,
                                    Type = TimetableType.Lesson
                                },
                                StartTime = item.StartTime,
                                EndTime = item.EndTime,
                                OnSuccessfulSave = OnSuccessfulSave
                            });
                        }

                        if (item.TimetableType == TimetableType.Event)
                        {
                            popupSelectedDate = item.Date;
                            await PushPageModel<TimetableItemEditViewModel, TimetableItemEditPage>(new TimetableItemEditInitData()
                            {
                                TimetableItem = new Models.TimetableItem
                                {
                                    Id = item.Id,
                                    ItemName = item.Name,
                                    Type = TimetableType.Event
                                },
                                StartTime = item.StartTime,
                                EndTime = item.EndTime,
                                OnSuccessfulSave = OnSuccessfulSave
                            });
                        }
                    }
                }
                else if (HasViewRight)
                {
                    // A pupil id goes to the detail page only when a pupil timetable is shown; for
                    // class or teacher views it is 0.
                    var pupilID = SelectedFilter.SelectedType == FilterType.Pupil ? SelectedFilter.SelectedID : 0;

                    if (item.TimetableType == TimetableType.Lesson)
                    {
                        popupSelectedDate = item.Date;
                        await PushPageModel<TimetableItemViewModel, TimetableItemPage>(new TimetableItemViewModelInitData()
                        {
                            TimetableItem = new Models.TimetableItemView
                            {
                                Id = item.Id,
                                ItemName = item.Name,
                                Type = TimetableType.Lesson,
                                Day = item.Date,
                                StartTime = item.StartTime,
                                EndTime = item.EndTime
                            },
                            PupilID = pupilID
                        });
                    }

                    if (item.TimetableType == TimetableType.Event)
                    {
                        popupSelectedDate = item.Date;
                        await PushPageModel<TimetableItemViewModel, TimetableItemPage>(new TimetableItemViewModelInitData()
                        {
                            TimetableItem = new Models.TimetableItemView
                            {
                                Id = item.Id,
                                ItemName = item.Name,
                                Type = TimetableType.Event,
                                Day = item.Date,
                                StartTime = item.StartTime,
                                EndTime = item.EndTime
                            },
                            PupilID = pupilID
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Called by the edit page after it saves. It finds the shown item by both id and type and
        /// recomputes its flags from the saved model. For example, any pupil with a non-empty
        /// homework string sets HasHomework to true.
        /// </summary>
        private void OnSuccessfulSave(TimetableItemModel model)
        {
            if (model is not null)
            {
                var timetable = Items.FirstOrDefault(x => x.Id == model.TimetableID && x.TimetableType == model.Type);

                if (timetable is not null)
                {
                    timetable.HasFiles = model.ImageList?.Any() == true;
                    timetable.HasVideoConference = !String.IsNullOrEmpty(model.VideoConferenceLink);
                    timetable.HasHomework = model.Pupils?.Any(x => !String.IsNullOrEmpty(x.Homework)) == true;
                    timetable.HasPresence = model.Pupils?.Any(x => x.IsPresent) == true;
                }
            }
        }

        private int? _openTimetableID { get; set; }
        private int? _openTimetableType { get; set; }

        /// <summary>
        /// Jumps to the current week and reloads it. The id and type stay pending until RefreshData
        /// finds a matching entry, so a load that does not contain the entry leaves them set for a
        /// later reload.
        /// </summary>
        public async Task OpenTimetable(int timetableId, int timetableType)
        {
            _openTimetableID = timetableId;
            _openTimetableType = timetableType;
            SelectedDate = DateTime.Today;

            await filterTimetableList(false);
        }

        /// <summary>
        /// Clears the previous data and records the Monday-based week containing SelectedDate;
        /// RefreshData later uses that week to add placeholders. Every service call passes a
        /// callback: non-null data goes to RefreshData, and null data shows an empty week. Nothing
        /// happens while SelectedFilter is null.
        /// </summary>
        protected override async Task filterTimetableList(bool initial)
        {
            if (SelectedFilter != null)
            {
                NotFilteredItems = null;
                LastFilteredWeek = new Tuple<DateTime, DateTime>(SelectedDate.StartOfWeek(DayOfWeek.Monday), SelectedDate.EndOfWeek(DayOfWeek.Monday));

                switch (SelectedFilter.SelectedType)
                {
                    case FilterType.Class:
                        await ServiceHelper.GetService<ITimetableService>().GetClassTimetable(SelectedFilter.SelectedID, SelectedDate, (timetable) =>
                        {
                            if (timetable != null)
                            {
                                RefreshData(timetable);
                            }
                            else
                            {
                                NotFilteredItems?.Clear();
                                changeSelectedDayTimetableList(true);
                            }
                        });
                        break;
                    case FilterType.Pupil:
                        // When payment is required, no pupil data is fetched. On the first load
                        // the list is left as it is. Otherwise an empty week is shown, and because
                        // NotFilteredItems was just set to null, Items ends up empty.
                        if (RequirePayment)
                        {
                            if (initial)
                                break;

                            NotFilteredItems?.Clear();
                            changeSelectedDayTimetableList(true);
                            break;
                        }

                        await ServiceHelper.GetService<ITimetableService>().GetPupilTimetable(SelectedFilter.SelectedID, SelectedDate, (timetable) =>
                        {
                            if (timetable != null)
                            {
                                RefreshData(timetable);
                            }
                            else
                            {
                                NotFilteredItems?.Clear();
                                changeSelectedDayTimetableList(true);
                            }
                        });
                        break;
                    case FilterType.Teacher:
                        await ServiceHelper.GetService<ITimetableService>().GetTeacherTimetable(SelectedFilter.SelectedID, SelectedDate, (timetable) =>
                        {
                            if (timetable != null)
                            {
                                RefreshData(timetable);
                            }
                            else
                            {
                                NotFilteredItems?.Clear();
                                changeSelectedDayTimetableList(true);
                            }
                        });
                        break;
                }
            }
        }

        /// <summary>
        /// Entries are sorted by start time, and at equal times hidden entries come first, because
        /// false from !IsHidden sorts before true. This method is async void, so callers of the
        /// service callback cannot await it or catch its exceptions.
        /// </summary>
        private async void RefreshData(List<TimetableModel> timetables)
        {
            NotFilteredItems = timetables.OrderBy(x => x.StartTime).ThenBy(x => !x.IsHidden).Select(x =>
            {
                var item = new Models.Timetable
                {
                    Id = x.ID,
                    Name = x.Name,
                    Date = x.Date,
                    Place = x.Place,
                    EndTime = x.EndTime,
                    StartTime = x.StartTime,
                    ClassId = x.ClassID,
                    TimetableType = x.TimetableType,
                    IsHidden = x.IsHidden,
                    Teacher = x.Teacher,
                    Duration = $"{(x.EndTime-x.StartTime).TotalMinutes} {ResourceStrings.Min}",
                    HasFiles = x.HasPhoto,
                    HasVideoConference = x.HasVideoConference,
                    HasHomework = x.HasHomework,
                    HasPresence = x.IsPresent == true
                };

                // Backgrounds apply only to substitutions, activities and individual lessons. When
                // more than one case matches, substitution takes precedence over activity, and
                // activity over individual.
                if (ShowBackgroundImages)
                {
                    if (x.TimetableType == TimetableType.Substitution || x.TimetableType == TimetableType.Activity || x.IsIndividual)
                    {
                        item.ShowBackground = true;

                        if (x.TimetableType == TimetableType.Substitution)
                        {
                            item.BackgroundImageSource = "Meal.png";
                        }
                        else if (x.TimetableType == TimetableType.Activity)
                        {
                            item.BackgroundImageSource = "activity.png";
                        }
                        else if(x.IsIndividual)
                        {
                            item.BackgroundImageSource = "Teacher.png";
                        }

                        item.BackgroundImageHeight = _BackgroundImageHeight;
                    }
                }

                // Icons are added in a fixed order: notes, photo, mark, presence. An IsPresent
                // value of false adds no icon, just like null.
                item.Icons = new List<TimetableIcon>();
                if (x.HasNotes)
                {
                    item.Icons.Add(new TimetableIcon
                    {
                        Icon = new FileImageSource
                        {
                            File = "document"
                        }
                    });
                }
                if (x.HasPhoto)
                {
                    item.Icons.Add(new TimetableIcon
                    {
                        Icon = new FileImageSource
                        {
                            File = "image_file"
                        }
                    });
                }
                if (x.Mark is not null)
                {
                    item.Icons.Add(new TimetableIcon
                    {
                        Icon = new FileImageSource
                        {
                            File = "file",
                        },
                        Text = x.Mark.Value.ToString(CultureInfo.InvariantCulture)
                    });
                }
                if (x.IsPresent is not null)
                {
                    var isPresent = x.IsPresent.Value;

                    if (isPresent)
                    {
                        item.Icons.Add(new TimetableIcon
                        {
                            Icon = new FileImageSource
                            {
                                File = "check_file"
                            }
                        });
                    }
                }

                return item;
            }).ToList();

            // For each day from the week's Monday up to the count returned by the settings, a day
            // with no loaded entries gets one placeholder. For example, a count of 5 checks Monday
            // through Friday. Placeholders are appended at the end and only fall into date order
            // in changeSelectedDayTimetableList.
            for (int i = 1; i <= _TimetableSettings.GetTimetableLastDay(LastFilteredWeek.Item1); i++)
            {
                var dateTime = LastFilteredWeek.Item1.AddDays(i - 1);
                if (!NotFilteredItems.Any(x => x.Date.Date == dateTime))
                {
                    NotFilteredItems.Add(new Timetable
                    {
                        IsEmpty = true,
                        Date = dateTime,
                        Name = ResourceStrings.NoTimetable
                    });
                }
            }

            // A pending request from OpenTimetable is handled once the loaded week contains a
            // matching id and type. It is cleared before the page opens, so the next reload does
            // not open it again.
            if (_openTimetableID != null && _openTimetableType != null)
            {
                var timetable = NotFilteredItems?.FirstOrDefault(x => x.Id == _openTimetableID && (int)x.TimetableType == _openTimetableType);

                if (timetable != null)
                {
                    _openTimetableID = null;
                    _openTimetableType = null;
                    await SelectTimetable(timetable);
                }
            }

            // Runs after any page opened above has been awaited, so the list is rebuilt from the
            // data just built.
            changeSelectedDayTimetableList(true);
        }

        /// <summary>
        /// With newWeek set, Items is rebuilt from NotFilteredItems in date and then start-time
        /// order. An existing collection is cleared and refilled rather than replaced, so bindings
        /// to it stay valid. With newWeek false, only the scroll step runs.
        /// </summary>
        protected override void changeSelectedDayTimetableList(bool newWeek)
        {
            if (newWeek)
            {
                if (Items == null)
                {
                    Items = new ObservableCollection<Models.Timetable>(NotFilteredItems?.OrderBy(x => x.Date).ThenBy(x => x.StartTime).ToList() ?? new List<Models.Timetable>());
                }
                else
                {
                    Items.Clear();
                    
                    foreach (var item in NotFilteredItems?.OrderBy(x => x.Date).ThenBy(x => x.StartTime).ToList() ?? new List<Models.Timetable>())
                    {
                        Items.Add(item);
                    }
                }
            }

            //Scroll to closest day
            if (Items.Any())
            {
                // Picks the first entry dated on or after SelectedDate. For example, with entries
                // for Monday to Friday and Wednesday selected, this is Wednesday's first entry.
                // When SelectedDate is later than every entry, it falls back to the first entry.
                var scrollToTimetable = Items.FirstOrDefault(x => x.Date >= SelectedDate) ?? Items.FirstOrDefault();

                ScrollToTimetable?.Invoke(scrollToTimetable);
            }
        }
    }
}
