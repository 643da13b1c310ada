/*
 * Shows a pupil's diary by subject in two lists: the marks of one Monday-based week and the marks
 * of one school period. On a pupil change, fetchAndFilterList loads progress data through the
 * diary service and picks a period. It then rebuilds both lists and caches the data in
 * _PupilDiaryData. Every SelectedDate assignment is clamped to the school's timetable period, and
 * the week list is rebuilt only when the date leaves the week built last. The period can be
 * changed from a filter popup opened by the top menu, and tapping a subject with marks opens a
 * mark popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Models.PickerModels;
using SchoolApp.Pages.Diaries;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Shared.Extensions;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using SchoolApp.ViewModels.Popups;
using DatetimeHelper = SchoolApp.Base.Helpers.DatetimeHelper;

using System.Globalization;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Localization;
using SchoolApp.Base.Session;
namespace SchoolApp.ViewModels.Diaries
{
    public class PupilDiaryListViewModel : BasePupilPageModel
    {
        #region -- Overrides --
        /// <summary>
        /// Only the pupil filter type is requested; the list builders and the tap handler also
        /// check that SelectedType is Pupil before doing anything.
        /// </summary>
        protected override List<FilterType> FetchTypes => new List<FilterType>
        {
            FilterType.Pupil
        };

        #endregion

        #region -- Public properties --

        /// <summary>
        /// Week rows, replaced as a whole by FilterListWeek so bindings get a single change
        /// notification.
        /// </summary>
        List<PupilDisciplineDiary> _Items;
        public List<PupilDisciplineDiary> Items
        {
            get => _Items;
            set
            {
                _Items = value;
                RaisePropertyChanged();
            }
        }

        
        /// <summary>
        /// Set after each successful fetch: accumulated-mark text when IsAccumulating is true,
        /// weighted-average text otherwise.
        /// </summary>
        string _AverageHeaderName;
        public string AverageHeaderName
        {
            get => _AverageHeaderName;
            set
            {
                _AverageHeaderName = value;
                RaisePropertyChanged();
            }
        }

		/// <summary>
		/// Works as a tap trigger rather than a lasting selection: the setter reacts to a non-null
		/// value and then resets itself to null.
		/// </summary>
		PupilDisciplineDiary _SelectedItem;
        public PupilDisciplineDiary SelectedItem
        {
            get => _SelectedItem;
            set
            {
                _SelectedItem = value;
                RaisePropertyChanged();

                if (SelectedItem != null)
                {

                    if (SelectedItem?.Marks?.Any() == true && SelectedFilter.SelectedType == FilterType.Pupil)
                    {
                        // Saved so that the next GetFirstDate call returns this date instead of
                        // computing the default one.
                        PreviouslySelectedDate = SelectedDate;

                        // Not awaited, because a property setter cannot await; the selection is
                        // cleared straight after the popup is requested.
                        PopupPageNavigation.NavigateAsync(new PupilMarkPopupPage(new PupilMarkViewModel(SelectedItem.Marks, SelectedItem.MarkTypes)));

                    }

                    // Resetting lets the same row be tapped again; the nested setter call sees
                    // null and only raises the change.
                    SelectedItem = null;

                }

            }
        }

		DateTime _SelectedDate;
		public DateTime SelectedDate
		{
			get => _SelectedDate;
			set
			{
                // Clamping runs before storing, so the stored date and the MinLimit/MaxLimit flags
                // always agree. If TimetablePeriod runs from Sep 1 to May 31 and Aug 25 is set,
                // Sep 1 is stored and MinLimit becomes true.
                value = limitDate(value);

                _SelectedDate = value;
                RaisePropertyChanged();
                // Runs on every assignment, even an unchanged date; the rebuild decision is made
                // inside.
                selectedDateChanged();
			}
		}

		/// <summary>
		/// True when the assigned date was on or before the timetable period start; limitDate
		/// updates it on each date assignment.
		/// </summary>
		bool _MinLimit;
		public bool MinLimit
		{
			get => _MinLimit;
			set
			{
                _MinLimit = value;
				RaisePropertyChanged();
			}
		}

		bool _MaxLimit;
		public bool MaxLimit
		{
			get => _MaxLimit;
			set
			{
                _MaxLimit = value;
				RaisePropertyChanged();
			}
		}
		/// <summary>
		/// Bounds of the week built last; selectedDateChanged compares against them to skip
		/// rebuilding while the date stays inside one week.
		/// </summary>
		DateTime? _LastFilteredWeekStart;

		public DateTime? LastFilteredWeekStart
		{
			get => _LastFilteredWeekStart;
			set
			{
				_LastFilteredWeekStart = value;
				RaisePropertyChanged();
			}
		}

		DateTime? _LastFilteredWeekEnd; 

		public DateTime? LastFilteredWeekEnd 
		{
			get => _LastFilteredWeekEnd;
			set
			{
				_LastFilteredWeekEnd = value;
				RaisePropertyChanged();
			}
		}


		List<PupilDisciplineDiaryPeriod> _ItemsPeriod;
		public List<PupilDisciplineDiaryPeriod> ItemsPeriod
		{
			get => _ItemsPeriod;
			set
			{
				_ItemsPeriod = value;
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// Period used by FilterListPeriod; -1 after a fetch means the pupil has no periods.
		/// </summary>
		int _PeriodID = 0;

		string _PeriodName;
        public string PeriodName
		{
			get => _PeriodName;
			set
			{
				_PeriodName = value;
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// Each command moves the date by a whole week, and the SelectedDate setter clamps the
		/// result.
		/// </summary>
		public ICommand PreviousDayCommand => new Command(() => OnPreviousDay());
		public ICommand NextDayCommand => new Command(() => OnNextDay());

        private CultureInfo CurrentCultureInfo { get; set; }
        private SchoolTimetableSettings TimetableSettings { get; set; }
        private Tuple<DateTime, DateTime> TimetablePeriod { get; set; }
        /// <summary>
        /// One-shot value: GetFirstDate consumes it and clears it.
        /// </summary>
        private DateTime? PreviouslySelectedDate { get; set; }

        /// <summary>
        /// Last fetched progress data. The list builders and OnFilterOpen do nothing while it is
        /// null, which happens before a fetch, when payment is required, or after a failed
        /// non-initial fetch.
        /// </summary>
        private PupilProgressData _PupilDiaryData;
        private bool _ShowMarkComment;

        #endregion

        #region -- Public helpers --

        public override void Init(object initData)
        {
            base.Init(initData);

            CurrentCultureInfo = ServiceHelper.GetService<ILocalizationService>().GetCurrentCultureInfo();

            ISession session = ServiceHelper.GetService<ISession>();
            
            // Must be set before any SelectedDate assignment, because limitDate reads it.
            TimetablePeriod = session.School.TimetablePeriod;

            TopMenuCommands = new List<TopMenuCommand>
            {
                new TopMenuCommand("\uF0B0", new Command(async () => await OnFilterOpen()))

            };

            EducationSettings educationSettings = session.School?.SchoolSettings?.EducationSettings;

            // Defaults to false when any level of the settings chain is missing; when false, every
            // built mark gets an empty comment.
            _ShowMarkComment = educationSettings?.ShowMarkComment ?? false;
        }
        
        /// <summary>
        /// TimetableSettings is assigned first because GetFirstDate reads it. The SelectedDate
        /// assignment then goes through clamping and may rebuild the week list from cached data.
        /// </summary>
        protected override Task onPupilFetched()
        {
            ISession session = ServiceHelper.GetService<ISession>();

            TimetableSettings = session.School.SchoolSettings.TimetableSettings;
            
            SelectedDate = GetFirstDate();

            return Task.CompletedTask;

        }

        protected override async Task onPupilChanged(bool initial)
        {
            // When payment is required, no data is fetched. On a non-initial change, the previous
            // pupil's data and lists are cleared so they are not shown for the new pupil; on the
            // initial call nothing is cleared.
            if (RequirePayment)
            {
                if (!initial)
                {
                    _PupilDiaryData = null;
                    Items = new List<PupilDisciplineDiary>();
                    ItemsPeriod = new List<PupilDisciplineDiaryPeriod>();
                }

                return;
            }

            // Class characteristics are fetched first so _ClassCharacteristicsData is available
            // when marks are converted in both list builders.
            await FetchClassCharacteristics();

			await fetchAndFilterList(initial);
		}

        #endregion


        #region -- Private helpers --

        /// <summary>
        /// Both bounds are inclusive: a date equal to the period start also sets MinLimit, and a
        /// date before it is replaced by the start.
        /// </summary>
        private DateTime limitDate(DateTime value)
        {
            MinLimit = value <= TimetablePeriod.Item1;
            MaxLimit = value >= TimetablePeriod.Item2;

            if (value <= TimetablePeriod.Item1)
            {
                return TimetablePeriod.Item1;
            }

            else if (value >= TimetablePeriod.Item2)
            {
                return TimetablePeriod.Item2;
            }

            return value;
        }


        private void selectedDateChanged()
        {
            // Null bounds mean no week has been built yet, so the list is always rebuilt. With
            // bounds Mon 6 to Sun 12, setting Wed 8 skips the rebuild, while Mon 13 rebuilds it.
            if (LastFilteredWeekStart == null || LastFilteredWeekEnd == null || (SelectedDate < LastFilteredWeekStart || SelectedDate > LastFilteredWeekEnd))
            {
                // The using declaration keeps the busy indicator shown until the end of this
                // block, covering the synchronous rebuild.
                using var busy = new BusyHelper(this, ResourceStrings.Downloading);

                FilterListWeek();
            }
        }

        async Task fetchAndFilterList(bool initial)
        {
            // The callback receives the progress data for the selected pupil id, or null.
            await ServiceHelper.GetService<IDiaryService>().GetPupilProgress(SelectedFilter.SelectedID, pupilDiary =>
            {
                if (pupilDiary != null)
                {
                    _PupilDiaryData = pupilDiary;
                    // Picks the period whose date range includes today, with both ends inclusive;
                    // otherwise the earliest by StartDate; otherwise -1. With periods Sep–Dec and
                    // Jan–May, Feb 3 picks the second one and a July date picks the first.
                    _PeriodID = _PupilDiaryData?.SchoolPeriodList?.FirstOrDefault(x => x.StartDate <= DateTime.Today && DateTime.Today <= x.EndDate)?.PeriodID ?? (_PupilDiaryData?.SchoolPeriodList?.OrderBy(x => x.StartDate)?.FirstOrDefault()?.PeriodID ?? -1);
                    // For -1 the name is only the prefix followed by an empty string.
                    PeriodName = $"{ResourceStrings.Period}: " + (_PeriodID == -1 ? "" : _PupilDiaryData?.SchoolPeriodList?.FirstOrDefault(x => x.PeriodID == this._PeriodID).ToName());
                    FilterListWeek();
                    FilterListPeriod();
                    AverageHeaderName = _PupilDiaryData?.IsAccumulating == true ? ResourceStrings.AccumulatedMark : ResourceStrings.WeightedAvg;
                }
                else
                {
                    if (!initial)
                    {
                        _PupilDiaryData = null;
                        Items = new List<PupilDisciplineDiary>();
                        ItemsPeriod = new List<PupilDisciplineDiaryPeriod>();
                        // Even on failure, the bounds are set to the current week so
                        // selectedDateChanged does not retry until the date leaves it.
                        LastFilteredWeekStart = DatetimeHelper.StartOfWeek(SelectedDate, DayOfWeek.Monday);
                        LastFilteredWeekEnd = DatetimeHelper.EndOfWeek(SelectedDate, DayOfWeek.Monday);
                    }

                    return;
                }
            });
        }

        /// <summary>
        /// Builds one row per discipline. It keeps lessons whose Day lies within the Monday-based
        /// week of SelectedDate, with both ends inclusive, and flattens their marks in day order.
        /// </summary>
        private void FilterListWeek()
        {

            if (SelectedFilter.SelectedType == FilterType.Pupil && _PupilDiaryData != null)
            {
                DateTime startOfWeek = DatetimeHelper.StartOfWeek(SelectedDate, DayOfWeek.Monday);
                DateTime endOfWeek = DatetimeHelper.EndOfWeek(SelectedDate, DayOfWeek.Monday);

                
                // Disciplines without lessons that week still get a row, with an empty Marks list.
                List<PupilDisciplineDiary> _pupilMarkList = _PupilDiaryData.DiaryPupilDisciplineList.Select(x => 
                {
                    IEnumerable<DiaryPupilDisciplineClassLessonModel> lessons = x.DiaryDisciplineClassLessonList.Where(l => startOfWeek <= l.Day && l.Day <= endOfWeek);
                    
                    PupilDisciplineDiary result = new PupilDisciplineDiary()
                    { 
                        DisciplineId = x.DisciplineID, 
                        DisciplineName = x.DisciplineName, 
                        Marks = lessons
                            .SelectMany(l => l.DiaryLessonPupilMarkList)
                            .OrderBy(l => l.Day)
                            .Select(l => 
                        {
                            MarkTypeModel markType = _PupilDiaryData.MarkTypes.FirstOrDefault(m => m.ID == l.MarkTypeID);
                            string mark = null;
                            // A value-based mark shows the name of the matching entry in the mark
                            // type's Values, or null when none matches; otherwise the numeric Mark
                            // is shown as text.
                            if (l.MarkTypeValueID != null)
                            {
                                mark = markType?.Values?.FirstOrDefault(mt => mt.ID == l.MarkTypeValueID)?.Name;
                            }
                            else
                            {
                                mark = l.Mark.ToString();
                            }
                            PupilDisciplineDiaryMark pupilDisciplineDiaryMark = new PupilDisciplineDiaryMark { Day = l.Day, MaximumMark = l.MaximumMark?.ToString(), Mark = mark };
                            pupilDisciplineDiaryMark.Comment = _ShowMarkComment ? l.Comment : string.Empty;
                            // Default mark types get no name label, and marks with an unknown type
                            // are drawn black.
                            pupilDisciplineDiaryMark.MarkName = markType != null && !markType.IsDefault ? markType.Name : "";
                            pupilDisciplineDiaryMark.MarkColor = markType != null ? Color.FromArgb(markType.Color) : Colors.Black;
                            // Topic and homework come from the lesson that contains this mark,
                            // matched by ClassLessonTimetablePupilMarkID.
                            pupilDisciplineDiaryMark.Topic = lessons.FirstOrDefault(f => f.DiaryLessonPupilMarkList.Any(fd => fd.ClassLessonTimetablePupilMarkID == l.ClassLessonTimetablePupilMarkID)).Topic;
                            pupilDisciplineDiaryMark.Homework = lessons.FirstOrDefault(f => f.DiaryLessonPupilMarkList.Any(fd => fd.ClassLessonTimetablePupilMarkID == l.ClassLessonTimetablePupilMarkID)).Homework;
                            pupilDisciplineDiaryMark.MarkTypeID = markType?.ID ?? 0;
                            pupilDisciplineDiaryMark.ClassCharacteristics = _ClassCharacteristicsData?.GetClassCharacteristics(l.ClassCharacteristicIDs) ?? new List<string>();
                            return pupilDisciplineDiaryMark;
                        }).ToList()
                    };

                    // Limited to the mark types that appear in this week's marks for the
                    // discipline; these are handed to the mark popup on tap.
                    result.MarkTypes = _PupilDiaryData.MarkTypes.Where(m => result.Marks.Any(mm => mm.MarkTypeID == m.ID)).ToList();

                    return result;
                })?.ToList();

                // Сначала те, что с отметками, потом алфавит
                _pupilMarkList = _pupilMarkList.OrderByDescending(x => x.Marks.Any()).ThenBy(x => x.DisciplineName)?.ToList();

                Items = _pupilMarkList;
            }

            // The bounds are recorded even when nothing was built, for example with no data, so
            // later dates in the same week skip the rebuild.
            LastFilteredWeekStart = DatetimeHelper.StartOfWeek(SelectedDate, DayOfWeek.Monday);
            LastFilteredWeekEnd = DatetimeHelper.EndOfWeek(SelectedDate, DayOfWeek.Monday);
        }



        /// <summary>
        /// Получить дату, с которой начинать отображение (считается началом недели)
        /// </summary>
        /// <returns></returns>
        System.DateTime GetFirstDate()
        {

            //дата по умолчанию для отображения при входе (сегодня или начало след недели)
            //(с учетом времени редактирования оценок и последних дней в расписании)
            if (PreviouslySelectedDate != null)
            {
                DateTime previouslySelectedDate = PreviouslySelectedDate.Value;

                // Cleared before returning so that later calls fall back to the computed default
                // date.
                PreviouslySelectedDate = null;

                return previouslySelectedDate;
            }

            // The default start comes from today through the GetMenuFirstEditableDay extension,
            // given a 15:00 time and the school's last timetable day and work days.
            DateTime beginDate = DateTime.Today.GetMenuFirstEditableDay(new TimeSpan(15, 0, 0), true, true,
                   TimetableSettings.TimetableLastDay, TimetableSettings.WorkDays);

            // A date whose weekday number from ToInt is past the school's last timetable day for
            // that date moves to the Monday of the following week.
            if (DatetimeHelper.ToInt(beginDate.DayOfWeek) > TimetableSettings.GetTimetableLastDay(beginDate))
            {
                //если конец недели , то начало следующей
                beginDate = DatetimeHelper.StartOfWeek(beginDate, DayOfWeek.Monday).AddDays(7);    //добавить 7 начало недели
            }

            return beginDate;
        }

        

        /// <summary>
        /// Moves back one week; because the setter clamps, repeated presses stop at the timetable
        /// period start with MinLimit set.
        /// </summary>
        void OnPreviousDay()
        {
            if (SelectedDate != DateTime.MinValue)
            {
                SelectedDate = SelectedDate.AddDays(-7);
            }
        }

        /// <summary>
        /// Moves forward one week; repeated presses stop at the period end with MaxLimit set.
        /// </summary>
        void OnNextDay()
        {
            if (SelectedDate != DateTime.MaxValue)
            {
                SelectedDate = SelectedDate.AddDays(7);
            }
        }


        /// <summary>
        /// Uses only discipline entries whose SchoolPeriodID equals the chosen period. Unlike the
        /// week list, mark text is taken as given, and an unknown period (such as -1) yields an
        /// empty list.
        /// </summary>
        void FilterListPeriod()
        {
            if (SelectedFilter?.SelectedType == FilterType.Pupil && _PupilDiaryData != null)
            {
                SchoolPeriodModel selectedPeriod = _PupilDiaryData?.SchoolPeriodList?.FirstOrDefault(x => x.PeriodID == this._PeriodID);

                int? previousClassID = GetCurrentClassID();

                List<PupilDisciplineDiaryPeriod> _pupilMarkList = selectedPeriod == null ? new List<PupilDisciplineDiaryPeriod>() : _PupilDiaryData.DiaryDisciplinePeriodList.Where(x => x.SchoolPeriodID == selectedPeriod.PeriodID).Select(x =>
                {
                    PupilDisciplineDiaryPeriod pupilDisciplineDiaryPeriod = new PupilDisciplineDiaryPeriod
                    {
                        AverageMark = x.AverageMark,
                        DisciplineId = x.DisciplineID,
                        DisciplineName = x.DisciplineName,
                        Marks = x.Marks.Select(m =>
                        {
                            var markType = _PupilDiaryData.MarkTypes.FirstOrDefault(mt => mt.ID == m.MarkTypeID);
                            PupilDisciplineDiaryMark pupilDisciplineDiaryMark = new PupilDisciplineDiaryMark
                            {
                                Day = m.Day,
                                Mark = m.Mark,
                                Comment = _ShowMarkComment ? m.Comment : string.Empty,
                                MarkTypeID = m.MarkTypeID,
                                Topic = m.Topic,
                                Homework = m.Homework,
                                MarkName = markType != null && !markType.IsDefault ? markType.Name : "",
                                MarkColor = markType != null ? Color.FromArgb(markType.Color) : Colors.Black,
                                MaximumMark = m.MaximumMark?.ToString(),
                                ClassCharacteristics = _ClassCharacteristicsData?.GetClassCharacteristics(m.ClassCharacteristicIDs) ?? new List<string>()
                            };

                            return pupilDisciplineDiaryMark;
                        }).ToList(),
                        MarkTypes = _PupilDiaryData.MarkTypes.Where(m => x.Marks.Any(mm => mm.MarkTypeID == m.ID)).ToList(),
                        MissedLessons = x.MissedLessons.Select(m =>
                            new PupilDisciplineDiaryMark
                            {
                                Day = m.Day,
                                Topic = m.Topic
                            }).ToList(),
                        Presence = x.Presence,
                        PresenceProgress = x.PresenceProgress
                    };

                    return pupilDisciplineDiaryPeriod;

                }).ToList();

                // Same ordering as the week list: disciplines with marks first, then by name.
                _pupilMarkList = _pupilMarkList.OrderByDescending(x => x.Marks.Any()).ThenBy(x => x.DisciplineName)?.ToList();

                ItemsPeriod = _pupilMarkList;
            }
        }

        /// <summary>
        /// Does nothing until data is loaded. The period selector is added only when periods exist,
        /// so the popup can open with no filters.
        /// </summary>
        private async Task OnFilterOpen()
        {
            if (_PupilDiaryData != null)
            {
                List<FilterModel> filterModels = new List<FilterModel>();

                // компонент для выбора периода в зависимости от выбранного типа фильтра
                List<ItemModel> periodList = _PupilDiaryData.SchoolPeriodList?.Select(x => new ItemModel() { ItemID = x.PeriodID, ItemName = x.ToName(), FilterType = FilterType.None })?.ToList() ?? new List<ItemModel>();

                if (periodList.Any())
                {
                    filterModels.Add(new FilterModel()
                    {
                        FilterName = PeriodName,
                        PrefixSelectedName = SchoolApp.Resx.ResourceStrings.Period,
                        ItemsHeader = SchoolApp.Resx.ResourceStrings.SchoolPeriods,
                        Items = periodList,
                        SelectedItem = periodList.FirstOrDefault(x => x.ItemID == this._PeriodID),
                        SelectAction = applyPeriodSelectedResult
                    });
                }
                
                await PopupPageNavigation.NavigateAsync(new FilterPopupPage(new FilterViewModel(ResourceStrings.Filter, filterModels)));
            }
        }



        Task applyPeriodSelectedResult(ItemModel selectedItem)
        {
            // Only the period list is rebuilt; the week list does not depend on the chosen period.
            _PeriodID = selectedItem.ItemID;

            PeriodName = $"{SchoolApp.Resx.ResourceStrings.Period}: " + _PupilDiaryData?.SchoolPeriodList?.FirstOrDefault(x => x.PeriodID == this._PeriodID).ToName();


            FilterListPeriod();
            return Task.CompletedTask;
        }

        #endregion
    }
}
