/*
 * View model for a calendar widget that lists one day's timetable entries and reacts to taps on
 * them. The host calls WidgetDataUpdated with fetched data and the current filter. That call
 * stores the filter, sorts the entries by start time, caps them at VisibleAmount, refills Items
 * and reports whether anything is shown. A tap runs SelectTimetable, which uses the stored filter
 * and the user's rights to open either the edit page or the read-only detail page. The edit page
 * calls back OnSuccessfulSave, which refreshes the flags on the matching row; taps do nothing
 * until WidgetDataUpdated has supplied a filter.
 */
using Microsoft.Maui.Controls;
using SchoolApp.Base.Page;
using SchoolApp.Base.RestService;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Pages.AppCalendarWidget;
using SchoolApp.Pages.Lessons;
using SchoolApp.Resx;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using SchoolApp.ViewModels.Lessons;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using TimetableItemViewModel = SchoolApp.ViewModels.Lessons.TimetableItemViewModel;

namespace SchoolApp.Pages.AppWidgets
{
    public class TimetableWidgetViewModel : PropertyChangedBase, ICalendarWidgetView
    {
        /// <summary>
        /// Assigned only in WidgetDataUpdated. It decides whether a tap may edit (Teacher filter)
        /// and which pupil ID the detail page receives.
        /// </summary>
        private SelectedFilter _SelectedFilter;

        private ObservableCollection<Timetable> _Items;
        public ObservableCollection<Timetable> Items
        {
            get { return _Items; }
            set { SetField(ref _Items, value); }
        }

        private bool _HasItems;
        public bool HasItems
        {
            get { return _HasItems; }
            set { SetField(ref _HasItems, value); }
        }

        private string _NoItemsText;
        public string NoItemsText
        {
            get { return _NoItemsText; }
            set { SetField(ref _NoItemsText, value); }
        }

        /// <summary>
        /// Expression-bodied, so every read of the property builds a new Command instance.
        /// </summary>
        public ICommand SelectItemCommand => new Command<Timetable>(async (item) => await SelectTimetable(item));
        public ICommand SeeAllCommand => new Command(async () => await PageNavigation.NavigateAsync(new TimetablePage()));

        /// <summary>
        /// Maximum number of rows; zero or a negative value means no limit. Example: 8 entries with
        /// VisibleAmount 5 keep the 5 earliest by start time.
        /// </summary>
        public int VisibleAmount { get; set; }
        /// <summary>
        /// Invoked right after Items is refilled, before NoItemsText and HasItems are updated.
        /// </summary>
        public Action DataUpdated { get; set; }


        #region タイムラインアイテム選択時の処理

        /// <summary>
        /// ウィジェット内の予定行をタップされた際の処理
        /// </summary>
        private async Task SelectTimetable(Timetable item)
        {
            try
            {
                // The loading indicator covers the whole method; the finally block hides it even
                // when navigation throws or when no branch matches.
                UserDialogs.Instance.ShowLoading();

                // A null item or a missing filter makes the tap a no-op.
                if (item != null && _SelectedFilter != null)
                {
                    if (AccountManager.Instance?.CurrentUser?.UserRights != null)
                    {
                        //アプリ利用権限「時間割の予定（編集）を登録・編集・削除する」が付与されている場合は、予定登録画面に遷移
                        if (AccountManager.Instance.CurrentUser.UserRights.Contains(Right.RegisterTimetableItem)
                            && _SelectedFilter.SelectedType == FilterType.Teacher)
                        {
                            //通信可能な場合は予定登録画面に遷移
                            if (RestServiceClient.VerifyConnection(ConnectionMissingAction.ConnectionMessage, true, "TimetableItemView"))
                            {
                                // Edit navigation passes only the ID, name and type plus the start
                                // and end times. OnSuccessfulSave is handed over as the callback
                                // so a save updates this widget's row. Entries of any type other
                                // than Subject or Conference open nothing.
                                if (item.TimetableType == TimetableType.Subject)
                                {
                                    await PageNavigation.NavigateAsync<TimetableItemEditViewModel, Pages.Lessons.TimetableItemEditPage>(
                                        new TimetableItemEditInitData()
                                        {
                                            TimetableItem = new TimetableItem()
                                            {
                                                Id = item.Id,
                                                ItemName = item.Name,
                                                Type = TimetableType.Subject
                                            },
                                            StartTime = item.StartTime,
                                            EndTime = item.EndTime,
                                            OnSuccessfulSave = new Action<TimetableItemModel>(OnSuccessfulSave)
                                        });
                                }

                                if (item.TimetableType == TimetableType.Conference)
                                {
                                    await PageNavigation.NavigateAsync<TimetableItemEditViewModel, Pages.Lessons.TimetableItemEditPage>(
                                        new TimetableItemEditInitData()
                                        {
                                            TimetableItem = new TimetableItem()
                                            {
                                                Id = item.Id,
                                                ItemName = item.Name,
                                                Type = TimetableType.Conference
                                            },
                                            StartTime = item.StartTime,
                                            EndTime = item.EndTime,
                                            OnSuccessfulSave = new Action<TimetableItemModel>(OnSuccessfulSave)
                                        });
                                    return;
                                }
                            }
                        }
                        //アプリ利用権限「時間割の予定（閲覧）を閲覧する」が付与されている場合は、予定詳細画面に遷移
                        else if (AccountManager.Instance.CurrentUser.UserRights.Contains(Right.ShowTimetableItem))
                        {
                            // Reached only when the edit condition (edit right plus Teacher
                            // filter) is false. A teacher with the edit right whose
                            // VerifyConnection check returns false gets no page at all, not this
                            // detail page. The pupil ID is passed only for a Pupil filter and is 0
                            // otherwise.
                            int pupilID = _SelectedFilter.SelectedType == FilterType.Pupil ? _SelectedFilter.SelectedID : 0;

                            if (item.TimetableType == TimetableType.Subject)
                            {
                                // Unlike the edit page, the detail page also receives the entry's
                                // date.
                                await PageNavigation.NavigateAsync<TimetableItemViewModel, Pages.Lessons.TimetableItemPage>(
                                new TimetableItemViewModelInitData()
                                {
                                    TimetableItem = new TimetableItemView()
                                    {
                                        Id = item.Id,
                                        ItemName = item.Name,
                                        Type = TimetableType.Subject,
                                        Day = item.Date,
                                        StartTime = item.StartTime,
                                        EndTime = item.EndTime
                                    },
                                    PupilID = pupilID
                                });
                            }

                            if (item.TimetableType == TimetableType.Conference)
                            {
                                await PageNavigation.NavigateAsync<TimetableItemViewModel, Pages.Lessons.TimetableItemPage>(
                                new TimetableItemViewModelInitData()
                                {
                                    TimetableItem = new TimetableItemView()
                                    {
                                        Id = item.Id,
                                        ItemName = item.Name,
                                        Type = TimetableType.Conference,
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
            }
            finally
            {
                // Runs on every exit path, including the early return after the Conference edit
                // navigation.
                UserDialogs.Instance.HideLoading();
            }
        }

        #endregion

        #region ICalendarWidgetView実装

        /// <summary>
        /// ウィジェットのデータ更新時の処理
        /// </summary>
        public bool WidgetDataUpdated(CalendarWidgetFetchType type, CalendarWidgetData widgetData, SelectedFilter filter, DateTime date)
        {
            // Stored before the fetch-type check, so even a non-timetable fetch changes the filter
            // that later taps use.
            _SelectedFilter = filter;

            // For other fetch types Items is left untouched, but HasItems below is still
            // recomputed from it.
            if (type == CalendarWidgetFetchType.Timetable)
            {
                //ウィジェット項目取得
                List<Timetable> timetables = widgetData.TimetableItems
                                                                       .OrderBy(x => x.StartTime)
                                                                       .ToList();

                //列制限ありの場合は件数制限
                if (VisibleAmount > 0 && timetables.Count > VisibleAmount)
                {
                    // Truncation happens after sorting, so the earliest entries are kept.
                    timetables = timetables.Take(VisibleAmount).ToList();
                }

                //データ設定
                if (Items == null)
                    Items = new ObservableCollection<Timetable>(timetables);
                else
                {
                    Items.Clear();
                    foreach (var item in timetables)
                    {
                        Items.Add(item);
                    }
                }

                DataUpdated?.Invoke();
                // For today the text uses the lower-cased "today" resource; any other date is
                // formatted as day and month, e.g. 5 March gives "05.03".
                NoItemsText = string.Format(ResourceStrings.NoTimetableOnDay, date.Date == DateTime.Today ? ResourceStrings.Today.ToLower() : date.ToString("dd.MM"));
            }
            // Null Items (no timetable fetch yet) yields false, and so does an empty list.
            HasItems = Items?.Any() ?? false;

            // The return value tells the host whether the widget has rows to show.
            return HasItems;
        }
        #endregion


        #region 予定保存成功時の処理
        /// <summary>
        /// 予定保存成功時の処理
        /// </summary>
        public void OnSuccessfulSave(TimetableItemModel model)
        {
            // A null model is ignored.
            if (model is not null)
            {
                // A row matches only when both its ID and its timetable type equal the saved
                // model's; if none matches, nothing changes.
                Timetable item = Items.FirstOrDefault(x => x.Id == model.TimetableID && x.TimetableType == model.Type);

                if (item is not null)
                {
                    // Each flag is recomputed from the saved model rather than merged with the old
                    // value. A null image list gives false.
                    item.HasFiles = model.ImageList?.Any() ?? false;
                    item.HasVideoConference = !string.IsNullOrEmpty(model.VideoConferenceLink);
                    // True only if at least one pupil has non-empty homework text; a null pupil
                    // list gives false for this flag and for presence.
                    item.HasHomework = model.Pupils?.Any(x => !string.IsNullOrEmpty(x.Homework)) ?? false;
                    // True as soon as any one pupil is marked present.
                    item.HasPresence = model.Pupils?.Any(x => x.IsPresent) ?? false;
                }
            }
        }
        #endregion
    }
}
