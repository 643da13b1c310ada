/*
 * Drives the timetable page. On each appearance it picks the date, reads the user's view and edit
 * rights and builds filter groups from the pupils returned by IPupilService, adding a teacher
 * group for root and teacher users. It then selects a default filter and loads that filter's
 * timetable. The selected filter's type decides whether filterTimetableList asks for a class,
 * pupil or teacher timetable. The group popup opened by SelectPupils reports back through
 * applyClassPupils. Opening an item stores its date in popupSelectedDate, so the next appearance
 * returns to that day instead of the first date.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using FreshMvvm;
using Rg.Plugins.Popup.Extensions;
using SchoolApp.Base;
using SchoolApp.Base.MessageBox;
using SchoolApp.Base.Popups;
using SchoolApp.Models;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using Xamarin.Forms;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Helpers.Exceptions;
using SchoolApp.Base.Page;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.ViewModels.Teachers;

namespace SchoolApp.ViewModels.Lessons
{
    public class TimeTableViewModel : BaseTimeTableViewModel
    {
        /// <summary>
        /// Filter groups shown in the popup and the page header; the group at index 0 supplies the
        /// default selection. A pupil call with no Content leaves the previous list in place, or
        /// null on the first load.
        /// </summary>
        private List<GroupFilterModel> ClassPupils;
        /// <summary>
        /// The current filter. Its Type selects the timetable request, and its Id is the class,
        /// pupil or teacher id sent with it.
        /// </summary>
        private SelectedGroupFilterModel SelectedGroupFilterModel;

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            using (UserDialogs.Instance.Loading("Завантаження"))
            {
                TimetableLastDay = FreshIOC.Container.Resolve<ISession>().School.SchoolSettings.TimetableLastDay;

                // popupSelectedDate is set in OnSelectedItemChanged. It is used once and cleared
                // here, so later appearances fall back to GetFirstDate.
                if (!popupSelectedDate.HasValue)
                {
                    //Current date or /30 days
                    SelectedDate = GetFirstDate();
                }
                else
                {
                    //Item selected in timetable details
                    SelectedDate = popupSelectedDate.Value;
                    popupSelectedDate = null;
                }

                // Rights are read on every appearance and gate what OnSelectedItemChanged opens.
                HasViewRight = HasRight(Right.TimetableViewer);
                HasEditRight = HasRight(Right.TimetableEditor);

                var pupils = await FreshIOC.Container.Resolve<IPupilService>().GetAllByClass(false);

                if (pupils.Content != null)
                {
                    ClassPupils = Converter.ToGroupFilterModelList(pupils.Content);

                    //Teachers to pupils and classes
                    if (UserGroup == UserGroupType.Root || UserGroup == UserGroupType.Teacher)
                    {
                        // A failed teacher call leaves Teachers.Content null, and the teacher group
                        // is then skipped.
                        var teachers = await FreshIOC.Container.Resolve<ITeacherService>().GetAll();

                        // Root users get every teacher as a group appended after the pupil-service
                        // groups, so the default selection still lands on the first of those.
                        if (UserGroup == UserGroupType.Root && teachers.Content != null)
                        {
                            ClassPupils.Add(new GroupFilterModel
                            {
                                GroupId = 0,
                                GroupFilterType = GroupFilterType.None,
                                GroupType = 0,
                                Name = "Вчителі",
                                GroupFilterItemModels = teachers.Content.Select(x => new GroupFilterItemModel
                                {
                                    ItemId = x.ID,
                                    Name = x.FullName,
                                    GroupFilterType = GroupFilterType.Teacher
                                }).ToList()
                            });
                        }

                        if (UserGroup == UserGroupType.Teacher && teachers.Content != null)
                        {
                            var user = FreshIOC.Container.Resolve<ISession>().Account.CurrentUser;

                            // A teacher user keeps only the teacher records whose UserID matches
                            // the current account.
                            var ownTeachers = teachers.Content.Where(x => x.UserID == user.ID).Select(x => new GroupFilterItemModel
                            {
                                ItemId = x.ID,
                                Name = x.FullName,
                                GroupFilterType = GroupFilterType.Teacher
                            }).ToList();

                            if (ownTeachers.Any())
                            {
                                // Inserted at index 0 so the default selection below becomes the
                                // user's own teacher record. With no match, the first
                                // pupil-service group stays first.
                                ClassPupils.Insert(0, new GroupFilterModel
                                {
                                    GroupId = 0,
                                    GroupFilterType = GroupFilterType.None,
                                    GroupType = 0,
                                    Name = "Вчителі",
                                    GroupFilterItemModels = ownTeachers
                                });
                            }
                        }
                    }
                }

                if (ClassPupils != null && ClassPupils.Any())
                {
                    // Header filters carry each group's id and name; for the teacher group the id
                    // is 0.
                    PageHeaderFilterList = ClassPupils.Select(x => new PageHeaderFilter
                    {
                        Id = x.GroupId,
                        Name = x.Name
                    }).Cast<IPageHeaderFilter>().ToList();

                    // Pupil and teacher users start on the first item of the first group, with
                    // that item's own filter type. Other user groups start on the whole first
                    // group, treated as a class. For a teacher with a matching record this gives a
                    // Teacher filter, which is what enables editing in OnSelectedItemChanged.
                    if (UserGroup == UserGroupType.Pupil || UserGroup == UserGroupType.Teacher)
                    {
                        SelectedGroupFilterModel = new SelectedGroupFilterModel
                        {
                            Id = ClassPupils[0].GroupFilterItemModels[0].ItemId,
                            Name = ClassPupils[0].GroupFilterItemModels[0].Name,
                            Type = ClassPupils[0].GroupFilterItemModels[0].GroupFilterType
                        };
                        ClassPupils[0].GroupFilterItemModels[0].IsSelected = true;
                    }
                    else
                    {
                        SelectedGroupFilterModel = new SelectedGroupFilterModel
                        {
                            Id = ClassPupils[0].GroupId,
                            Name = ClassPupils[0].Name,
                            Type = GroupFilterType.Class
                        };
                        ClassPupils[0].IsSelected = true;
                    }

                    // Only the name is set here; applyClassPupils also sets the id.
                    PageHeaderFilterSelected = new PageHeaderFilter
                    {
                        Name = SelectedGroupFilterModel.Name
                    };
                }

                // Runs even when no groups exist; with no selected filter the load does nothing.
                // Because the default is reassigned above whenever groups exist, a filter picked
                // in the popup is not kept across appearances.
                await filterTimetableList();

                PageHeaderCommandList = null;
            }
        }

        /// <summary>
        /// Editors on a teacher filter open the edit page and stop there. Everyone else with the
        /// view right opens the read-only page. Items of any other timetable type, or users without
        /// the matching right, get no navigation.
        /// </summary>
        protected override void OnSelectedItemChanged(Models.Timetable item)
        {
            if (item != null)
            {
                // Editing needs both the right and a Teacher filter. An editor viewing a class or
                // pupil falls through to the view path.
                if (HasEditRight
                    && (SelectedGroupFilterModel.Type == GroupFilterType.Teacher))
                {
                    //Teacher Lesson
                    if (item.TimetableType == TimetableType.Schedule)
                    {
                        // Storing the date before navigating lets ViewIsAppearing restore this day
                        // when the user comes back.
                        popupSelectedDate = item.Date;
                        CoreMethods.PushPageModel<TimetableItemEditViewModel>(new TimetableItem
                        {
                            Id = item.Id,
                            ItemName = item.Name,
                            Type = TimetableType.Schedule
                        }, animate: true);
                    }

                    //Teacher Setting
                    if (item.TimetableType == TimetableType.Setting)
                    {
                        popupSelectedDate = item.Date;
                        CoreMethods.PushPageModel<TimetableItemEditViewModel>(new TimetableItem
                        {
                            Id = item.Id,
                            ItemName = item.Name,
                            Type = TimetableType.Setting
                        }, animate: true);
                    }

                    return;
                }

                // The pupil id is passed only when a single pupil is selected, otherwise 0, so the
                // view page gets no pupil for class or teacher filters.
                if (HasViewRight)
                {
                    //Parent Account - pupil filter
                    var pupilFilter = SelectedGroupFilterModel.Type == GroupFilterType.Pupil ? SelectedGroupFilterModel.Id : 0;

                    //View Lesson
                    if (item.TimetableType == TimetableType.Schedule)
                    {
                        popupSelectedDate = item.Date;
                        CoreMethods.PushPageModel<TimetableItemViewModel>(new TimetableItemViewModelInitData
                        {
                            TimetableItem = new TimetableItemView
                            {
                                Id = item.Id,
                                ItemName = item.Name,
                                Type = TimetableType.Schedule
                            },
                            PupilID = pupilFilter
                        }, animate: true);
                    }

                    //View Setting
                    if (item.TimetableType == TimetableType.Setting)
                    {
                        popupSelectedDate = item.Date;

                        CoreMethods.PushPageModel<TimetableItemViewModel>(new TimetableItemViewModelInitData
                        {
                            TimetableItem = new TimetableItemView
                            {
                                Id = item.Id,
                                ItemName = item.Name,
                                Type = TimetableType.Setting
                            },
                            PupilID = pupilFilter
                        }, animate: true);
                    }
                }
            }
        }

        protected override async Task filterTimetableList()
        {
            if (SelectedGroupFilterModel != null)
            {
                List<TimetableModel> timetable = null;

                // Any type other than Class, Pupil or Teacher matches no case and leaves timetable
                // null, and NotFilteredItems then becomes null.
                switch (SelectedGroupFilterModel.Type)
                {
                    case GroupFilterType.Class:
                        timetable = (await FreshIOC.Container.Resolve<ITimetableService>().GetClassTimetable(SelectedGroupFilterModel.Id, SelectedDate)).Content;
                        break;
                    case GroupFilterType.Pupil:
                        timetable = (await FreshIOC.Container.Resolve<ITimetableService>().GetPupilTimetable(SelectedGroupFilterModel.Id, SelectedDate)).Content;
                        break;
                    case GroupFilterType.Teacher:
                        timetable = (await FreshIOC.Container.Resolve<ITimetableService>().GetTeacherTimetable(SelectedGroupFilterModel.Id, SelectedDate)).Content;
                        break;
                }
                // Sorted by start time, then by !IsHidden. Since false sorts before true, the
                // hidden lesson comes first when two lessons start together.
                NotFilteredItems = timetable?
                    .OrderBy(x => x.StartTime)
                    .ThenBy(x => !x.IsHidden)
                    .Select(x =>
                    {
                        // A non-empty Place is kept. An empty or null one stays as is on Android
                        // and becomes a single space elsewhere.
                        var timetableItem = new Models.Timetable()
                        {
                            Id = x.ID,
                            Name = x.Name,
                            Date = x.Date,
                            Place = !string.IsNullOrEmpty(x.Place)
                                ? x.Place
                                : Device.RuntimePlatform == Device.Android ? x.Place : " ",
                            EndTime = x.EndTime,
                            StartTime = x.StartTime,
                            ClassId = x.ClassID,
                            TimetableType = x.TimetableType,
                            IsHidden = x.IsHidden
                        };

                        // Icons are added in a fixed order: notes, photo, mark, then presence. An
                        // item with none of these gets an empty list rather than null.
                        timetableItem.Icons = new List<TimetableIcon>();

                        if (x.HasNotes)
                        {
                            timetableItem.Icons.Add(new TimetableIcon
                            {
                                Icon = new FileImageSource { File = "Document" }
                            });
                        }
                        if (x.HasPhoto)
                        {
                            timetableItem.Icons.Add(new TimetableIcon
                            {
                                Icon = new FileImageSource { File = "Image_File" }
                            });
                        }
                        // The mark text uses invariant culture, so it doesn't change with the
                        // device's number format.
                        if (x.Mark.HasValue)
                        {
                            timetableItem.Icons.Add(new TimetableIcon
                            {
                                Icon = new FileImageSource { File = "File" },
                                Text = x.Mark.Value.ToString(CultureInfo.InvariantCulture)
                            });
                        }
                        // Only a true IsPresent adds the check icon; false and null add nothing.
                        if (x.IsPresent.HasValue)
                        {
                            if (x.IsPresent.Value)
                            {
                                timetableItem.Icons.Add(new TimetableIcon
                                {
                                    Icon = new FileImageSource { File = "Check_File" }
                                });
                            }
                        }

                        return timetableItem;
                    }).ToList();

                // Runs after NotFilteredItems is replaced, so it sees the newly loaded items.
                changeSelectedDayTimetableList();

                // Stores the week around SelectedDate, with Monday as the first day, as computed
                // by DatetimeHelper.
                LastFilteredWeek = new Tuple<DateTime, DateTime>(
                DatetimeHelper.StartOfWeek(SelectedDate, DayOfWeek.Monday),
                DatetimeHelper.EndOfWeek(SelectedDate, DayOfWeek.Monday));
            }
        }

        /// <summary>
        /// Opens a single-selection popup over ClassPupils, with the all option offered to everyone
        /// but pupils. IsBusy covers only pushing the popup, since the choice arrives later through
        /// applyClassPupils.
        /// </summary>
        public async Task SelectPupils()
        {
            IsBusy = true;

            var popupPage = new GroupSelectionPopupPage(new PupilSelectionViewModel(
                pupils: ClassPupils,
                finedCallback: applyClassPupils,
                isMultiSelection: false,
                title: "Класи/Учні",
                IsHeaderCommandEnabled: false,
                isAllOptionEnabled: UserGroup != UserGroupType.Pupil));

            await Application.Current.MainPage.Navigation.PushPopupAsync(popupPage);

            IsBusy = false;
        }

        /// <summary>
        /// Reloads only when the choice differs in id or type from the current filter. For example,
        /// moving from class 5 to pupil 5 reloads, while picking the same filter again doesn't. A
        /// null selection changes nothing.
        /// </summary>
        private async void applyClassPupils(List<GroupFilterModel> items)
        {
            IsBusy = true;

            var selected = Converter.GetSelectedElement(items);

            if (selected != null)
            {
                if (SelectedGroupFilterModel.Id != selected.Id
                    || SelectedGroupFilterModel.Type != selected.Type)
                {
                    SelectedGroupFilterModel = selected;

                    PageHeaderFilterSelected = new PageHeaderFilter
                    {
                        Id = selected.Id,
                        Name = selected.Name
                    };

                    // Waits for the reload to finish before clearing the busy flag.
                    await filterTimetableList();
                }
            }

            IsBusy = false;
        }
    }
}
