/*
 * Loads the teacher's discipline diaries from IDiaryService each time the page appears and turns
 * the result into DiaryDisciplineData. Class disciplines come first and course disciplines after
 * them, and each gets a local sequential ID that feeds an item filter picker. The chosen ID, kept
 * in SelectedFilter, drives FilterCards, which shows one card per class of that discipline.
 * Tapping a card goes through the SelectedItem setter into OpenClassDiary. That method fetches
 * marks for the class by its lesson type, attaches them to the cached lessons and pushes the edit
 * page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Models.PickerModels;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;

namespace SchoolApp.ViewModels.Diaries
{
    public class DisciplineDiaryListViewModel : BasePageModel
    {
        /// <summary>
        /// Holds the discipline ID currently chosen in the picker. It stays null until a load
        /// returns at least one discipline. FilterCards, OpenClassDiary and applySelection read it
        /// without a null check, so they depend on that load having happened.
        /// </summary>
        private SelectedFilter SelectedFilter;

        /// <summary>
        /// Keeps the previous selection while ViewIsAppearing rebuilds SelectedFilter. It is set at
        /// the start of a load and cleared once the picker has been initialised.
        /// </summary>
        private int? selectedDiaryID;

        private List<TeacherDisciplineDiary> _Items;
        /// <summary>
        /// Cards bound to the list. FilterCards replaces the whole list, and every set raises a
        /// change notification.
        /// </summary>
        public List<TeacherDisciplineDiary> Items
        {
            get => _Items;
            set
            {
                _Items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }

        private TeacherDisciplineDiary _SelectedItem;
        /// <summary>
        /// Works as a tap trigger. Setting a card that has a DiaryModel opens its diary and then
        /// resets the property to null, so the same card can be tapped again. The reset re-enters
        /// this setter with null and raises PropertyChanged a second time; the null check stops it
        /// from recursing. Because OpenClassDiary is async void, the reset runs as soon as that
        /// method reaches its first await, not after navigation.
        /// </summary>
        public TeacherDisciplineDiary SelectedItem
        {
            get => _SelectedItem;
            set
            {
                _SelectedItem = value;
                RaisePropertyChanged(nameof(SelectedItem));
                if(this.SelectedItem?.DiaryModel != null)
                {
                    OpenClassDiary(this.SelectedItem?.DiaryModel);
                    SelectedItem = null;
                }
            }
        }

        private string _Header;
        /// <summary>
        /// Title text. FilterCards sets it to the number of cards shown.
        /// </summary>
        public string Header
        {
            get => _Header;
            set
            {
                _Header = value;
                RaisePropertyChanged(nameof(Header));
            }
        }

        /// <summary>
        /// Only creates an empty picker, which ViewIsAppearing fills after loading. ViewIsAppearing
        /// casts FilterModel to ItemFilterPickerModel, so the type created here must stay the same.
        /// </summary>
        public override void Init(object initData)
        {
            base.Init(initData);
            FilterModel = new ItemFilterPickerModel();
        }

        /// <summary>
        /// Runs on every appearance, so the list and the cached DiaryData are rebuilt whenever the
        /// page comes back, for example on return from the edit page.
        /// </summary>
        public override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // The await sits inside the using block, so the busy indicator stays up until the
            // service call and its callback finish.
            using (new BusyHelper(this, Resx.ResourceStrings.Downloading))
            {
                // Saves the current selection before SelectedFilter is replaced, so it can be
                // restored after reloading. On the first appearance both values are null and
                // nothing is saved.
                if (!this.selectedDiaryID.HasValue && this.SelectedFilter?.SelectedID != null)
                {
                    this.selectedDiaryID = this.SelectedFilter.SelectedID;
                }
                // All conversion happens inside the callback. If the service passes null, nothing
                // changes: DiaryData, Items and the picker keep their earlier values.
                await ServiceHelper.GetService<IDiaryService>().GetDisciplineDiaryList((diaryData) =>
                {
                    if (diaryData != null)
                    {
                        // One counter is shared by both lists, so every discipline gets a distinct
                        // local ID. For example, two class disciplines get 1 and 2, and two course
                        // disciplines then get 3 and 4. These IDs are positions, not server
                        // DisciplineIDs, so restoring a selection relies on the server returning
                        // the lists in the same order.
                        int diaryID = 1;
                        // DiaryData is replaced as a whole on each load. MarkTypes is null when
                        // the server sends none.
                        DiaryData = new DiaryDisciplineData
                        {
                            StartDate = diaryData.StartDate,
                            EndDate = diaryData.EndDate,
                            SchoolPeriodID = diaryData.SchooldPeriodID,
                            MarkTypes = diaryData.MarkTypes?.Select(x =>
                            {
                                var markType = new MarkType
                                {
                                    ID = x.ID,
                                    Name = x.Name,
                                    Color = x.Color,
                                    Type = x.Type,
                                    IsDefault = x.IsDefault,
                                    LastEditableDate = x.LastEditableDate,
                                }
                                ;
                                // Mark values are copied only when present; a missing Values list
                                // stays null.
                                markType.Values = x.Values?.Select(y => new MarkTypeValue
                                {
                                    ID = y.ID,
                                    Name = y.Name,
                                    Order = y.Order,
                                }).ToList();
                                markType.ClassIDs = x.ClassIDs;
                                markType.DisciplineIDs = x.DisciplineIDs;
                                markType.ViewRowsNumber = x.ViewRowsNumber;
                                return markType;
                            }).ToList(),
                        };
                        // When there are no class disciplines, DiaryDisciplineList stays null
                        // here. The course branch or the fallback below fills it later.
                        if (diaryData.DiaryDisciplineList != null && diaryData.DiaryDisciplineList.Any())
                        {
                            DiaryData.DiaryDisciplineList = diaryData.DiaryDisciplineList.Select(x =>
                            {
                                // LessonType.Class marks these entries. OpenClassDiary forwards
                                // the type to the edit page.
                                var discipline = new DiaryDiscipline()
                                {
                                    ID = diaryID++,
                                    DisciplineID = x.DisciplineID,
                                    DisciplineName = x.DisciplineName,
                                    LessonType = LessonType.Class,
                                    DiaryDisciplineClassList = new List<DiaryDisciplineClass>()
                                };
                                if (x.DiaryDisciplineClassList != null && x.DiaryDisciplineClassList.Any())
                                {
                                    foreach (var item in x.DiaryDisciplineClassList)
                                    {
                                        var diaryDisciplineClass = new DiaryDisciplineClass
                                        {
                                            ClassID = item.ClassID,
                                            ClassName = item.ClassName,
                                            DiaryDataClassLessonID = item.DiaryDataClassLessonID,
                                            DiaryDataClassLessonType = item.DiaryDataClassLessonType,
                                            ClassPupilList = item.ClassPupilList?.Select(y => new PupilSimple
                                            {
                                                ID = y.ID,
                                                ClassID = y.ClassID,
                                                FirstName = y.FirstName,
                                                LastName = y.LastName,
                                                FullName = y.FullName,
                                            }).ToList() ?? new List<PupilSimple>(),
                                            DiaryDisciplineClassList = new List<DiaryDisciplineClassLesson>(),
                                        };
                                        discipline.DiaryDisciplineClassList.Add(diaryDisciplineClass);
                                        if (item.DiaryDisciplineClassLessonList != null && item.DiaryDisciplineClassLessonList.Any())
                                        {
                                            // Lessons are sorted by day, then by start time, and
                                            // numbered from 1 in that order. For example, Tue
                                            // 10:00, Mon 9:00 and Mon 8:00 become Mon 8:00 = 1,
                                            // Mon 9:00 = 2, Tue 10:00 = 3. Name is the weekday
                                            // name in the current culture.
                                            int index = 1;
                                            var classDates = item.DiaryDisciplineClassLessonList?.OrderBy(y => y.Day)?.ThenBy(y => y.StartTime);
                                            foreach (var classDate in classDates)
                                            {
                                                var classLesson = new DiaryDisciplineClassLesson
                                                {
                                                    ClassTimetableID = classDate.ClassLessonTimetableID,
                                                    EducationalPlanID = classDate.EducationalPlanID,
                                                    Day = classDate.Day,
                                                    Name = classDate.Day.ToString("dddd"),
                                                    Index = index,
                                                    StartTime = classDate.StartTime,
                                                    EndTime = classDate.EndTime,
                                                    PupilMarkAny = classDate.PupilMarkAny,
                                                };
                                                diaryDisciplineClass.DiaryDisciplineClassList.Add(classLesson);
                                                index++;
                                            }
                                        }
                                    }
                                }
                                return discipline;
                            }).ToList();
                        }
                        if (diaryData.DiaryDisciplineCourseList != null && diaryData.DiaryDisciplineCourseList.Any())
                        {
                            // Course disciplines are built the same way, with three differences.
                            // Lessons keep the server's order instead of being sorted. Start and
                            // end times are not copied. Day may be null.
                            var disciplineCourseList = diaryData.DiaryDisciplineCourseList.Select(x =>
                            {
                                var discipline = new DiaryDiscipline()
                                {
                                    ID = diaryID++,
                                    DisciplineID = x.DisciplineID,
                                    DisciplineName = x.DisciplineName,
                                    LessonType = LessonType.Course,
                                    DiaryDisciplineClassList = new List<DiaryDisciplineClass>()
                                };
                                if (x.DiaryDisciplineClassCourseList != null && x.DiaryDisciplineClassCourseList.Any())
                                {
                                    foreach (var item in x.DiaryDisciplineClassCourseList)
                                    {
                                        var diaryDisciplineClass = new DiaryDisciplineClass
                                        {
                                            ClassID = item.ClassID,
                                            ClassName = item.ClassName,
                                            DiaryDataClassLessonID = item.DiaryDataClassLessonID,
                                            DiaryDataClassLessonType = item.DiaryDataClassLessonType,
                                            ClassPupilList = item.ClassPupilList?.Select(y => new PupilSimple
                                            {
                                                ID = y.ID,
                                                ClassID = y.ClassID,
                                                FirstName = y.FirstName,
                                                LastName = y.LastName,
                                                FullName = y.FullName,
                                            }).ToList() ?? new List<PupilSimple>(),
                                            DiaryDisciplineClassList = new List<DiaryDisciplineClassLesson>(),
                                        };
                                        discipline.DiaryDisciplineClassList.Add(diaryDisciplineClass);
                                        if (item.DiaryDisciplineClassCourseLessonList != null && item.DiaryDisciplineClassCourseLessonList.Any())
                                        {
                                            int index = 1;
                                            foreach (var classDate in item.DiaryDisciplineClassCourseLessonList)
                                            {
                                                var classLesson = new DiaryDisciplineClassLesson
                                                {
                                                    ClassTimetableID = classDate.ClassCourseTimetableID,
                                                    Day = classDate.Day,
                                                    Name = classDate.Day?.ToString("dddd") ?? $"{classDate.Index}",
                                                    Index = index,
                                                    PupilMarkAny = classDate.PupilMarkAny,
                                                };
                                                diaryDisciplineClass.DiaryDisciplineClassList.Add(classLesson);
                                                index++;
                                            }
                                        }
                                    }
                                }
                                return discipline;
                            }).ToList();
                            // Course disciplines go after any class disciplines, or become the
                            // whole list when there are no class disciplines.
                            if (disciplineCourseList.Any())
                            {
                                if (DiaryData.DiaryDisciplineList != null)
                                {
                                    DiaryData.DiaryDisciplineList.AddRange(disciplineCourseList);
                                }
                                else
                                {
                                    DiaryData.DiaryDisciplineList = disciplineCourseList;
                                }
                            }
                        }
                        // Makes sure the list is never null, because FilterCards and
                        // OpenClassDiary query it directly.
                        if (DiaryData.DiaryDisciplineList == null)
                        {
                            DiaryData.DiaryDisciplineList = new List<DiaryDiscipline>();
                        }
                        // With no disciplines at all, the picker is not initialised and
                        // FilterCards does not run. Items and Header keep whatever they held
                        // before.
                        if (DiaryData.DiaryDisciplineList.Any())
                        {
                            var itemList = DiaryData.DiaryDisciplineList.Select(x => new ItemModel
                            {
                                ItemID = x.ID,
                                ItemName = x.DisciplineName,
                                FilterType = FilterType.None,
                            }).ToList();
                            // The selection is restored in this order: the saved ID, then the
                            // current filter ID, then the first discipline. For example, if the
                            // saved ID is 3 but only two disciplines come back, neither lookup
                            // matches and item 1 is selected.
                            var selectedItem = itemList.FirstOrDefault(x => x.ItemID == this.selectedDiaryID) 
                                ?? itemList.FirstOrDefault(x => x.ItemID == this.SelectedFilter?.SelectedID) ?? itemList[0];

                            // A fresh SelectedFilter object replaces the old one. applySelection
                            // later updates this object in place.
                            this.SelectedFilter = new SelectedFilter
                            {
                                SelectedID = selectedItem.ItemID,
                                SelectedType = selectedItem.FilterType,
                            };

                            ((ItemFilterPickerModel)FilterModel).Init(itemList, selectedItem, Resx.ResourceStrings.Discipline, Resx.ResourceStrings.Disciplines, applySelection);
                            // Clears the saved ID so the next appearance copies it again from
                            // SelectedFilter.
                            this.selectedDiaryID = null;
                            FilterCards();
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Builds one card per class of the selected discipline; if that discipline is not found,
        /// the list is empty and the header shows 0. DayString is the latest day among the lessons
        /// that have any pupil mark, formatted as "MMM dd", or empty if none of them has a day. For
        /// example, marked lessons on Mar 3 and Mar 10 plus an unmarked one on Mar 17 give "Mar
        /// 10".
        /// </summary>
        private void FilterCards()
        {
            var disciplineDiary = DiaryData.DiaryDisciplineList.FirstOrDefault(x => x.ID == this.SelectedFilter.SelectedID);
            Items = disciplineDiary?.DiaryDisciplineClassList?.Select(x =>
            {
                var lessonFiltered = x.DiaryDisciplineClassList.Where(l => l.PupilMarkAny);
                return new TeacherDisciplineDiary
                {
                    ClassName = x.ClassName,
                    DayString = lessonFiltered.Any(c => c.Day != null) ? lessonFiltered.Where(e => e.Day != null).Max(l => l.Day.Value).ToString("MMM dd") : "",
                    DiaryModel = x
                };
            }).ToList() ?? new List<TeacherDisciplineDiary>();
            // Always reflects the count of the list just built, including 0.
            Header = Resx.ResourceStrings.NumberOfDiaries + $": {Items.Count}";
        }

        /// <summary>
        /// Looks up the selected discipline again through SelectedFilter and fetches that class's
        /// marks with the call that matches its lesson type. Timetable types use the diary's date
        /// range; course lessons use the school period ID instead. If nothing comes back, or the
        /// type matches no case, no page is pushed.
        /// </summary>
        private async void OpenClassDiary(DiaryDisciplineClass model)
        {
            if (model == null)
            {
                return;
            }
            using (new BusyHelper(this, Resx.ResourceStrings.Downloading))
            {
                var diaryDiscipline = DiaryData.DiaryDisciplineList.Where(x => x.ID == this.SelectedFilter.SelectedID).FirstOrDefault();
                if (diaryDiscipline != null)
                {
                    DiaryLessonMarkData classDiary = null;
                    switch (model.DiaryDataClassLessonType)
                    {
                        case DiaryDataClassLessonType.ClassLessonTimetable:
                            classDiary = await ServiceHelper
                                .GetService<IDiaryService>()
                                .GetDisciplineDiaryClassLessonList(diaryDiscipline.DisciplineID, model.DiaryDataClassLessonID, DiaryData.StartDate, DiaryData.EndDate);
                            break;
                        case DiaryDataClassLessonType.ClassGroupLessonTimetable:
                            classDiary = await ServiceHelper
                                .GetService<IDiaryService>()
                                .GetDisciplineDiaryClassGroupLessonList(diaryDiscipline.DisciplineID, model.DiaryDataClassLessonID, DiaryData.StartDate, DiaryData.EndDate);
                            break;
                        case DiaryDataClassLessonType.ClassCourseTimetable:
                            // Course marks are requested by school period. Without a
                            // SchoolPeriodID the result is null and nothing opens.
                            classDiary = DiaryData.SchoolPeriodID.HasValue ? await ServiceHelper
                                .GetService<IDiaryService>()
                                .GetDisciplineDiaryClassCourseLessonList(diaryDiscipline.DisciplineID, model.DiaryDataClassLessonID, DiaryData.SchoolPeriodID.Value) : null;
                            break;
                        default:
                            break;
                    }
                    if (classDiary?.DiaryDisciplineLessonMarkList != null)
                    {
                        var disciplineClassList = new List<DiaryDisciplineClass>();
                        // Takes the first class in the cached discipline whose ClassID matches the
                        // tapped card.
                        var selectedClass = diaryDiscipline.DiaryDisciplineClassList != null && diaryDiscipline.DiaryDisciplineClassList.Any() ?
                            diaryDiscipline.DiaryDisciplineClassList.Where(x => x.ClassID == model.ClassID).FirstOrDefault() : null;

                        if (selectedClass != null)
                        {
                            disciplineClassList.Add(selectedClass);
                            // Matches marks to each cached lesson by timetable ID. A lesson
                            // without marks gets an empty list, so the edit page always receives a
                            // list. These assignments change the objects in DiaryData, and they
                            // stay there until the next reload replaces it.
                            foreach (var diaryDisciplineClassItem in selectedClass.DiaryDisciplineClassList)
                            {
                                var marks = classDiary.DiaryDisciplineLessonMarkList.Where(x => x.LessonTimetableID == diaryDisciplineClassItem.ClassTimetableID)?.FirstOrDefault();
                                if (marks != null && marks.DiaryLessonPupilMarkList.Any())
                                {
                                    diaryDisciplineClassItem.DiaryLessonPupilMarkList = marks.DiaryLessonPupilMarkList
                                        .Select(x => new DiaryLessonPupilMark
                                        {
                                            ClassTimetablePupilMarkID = x.ClassLessonTimetablePupilMarkID,
                                            PupilID = x.PupilID,
                                            Comment = x.Comment,
                                            Mark = x.Mark,
                                            MarkTypeID = x.MarkTypeID,
                                            MarkTypeValueID = x.MarkTypeValueID,
                                            ClassCharacteristicIDs = x.ClassCharacteristicIDs,
                                        }).ToList();
                                }
                                else
                                {
                                    diaryDisciplineClassItem.DiaryLessonPupilMarkList = new List<DiaryLessonPupilMark>();
                                }
                            }
                        }
                        // If no matching class was found, the edit page still opens, with an empty
                        // class list.
                        var diaryInit = new DisciplineClassDiaryEditInitData
                        {
                            DisciplineID = diaryDiscipline.DisciplineID,
                            LessonType = diaryDiscipline.LessonType,
                            DiaryDisciplineClassList = disciplineClassList,
                            MarkTypes = DiaryData.MarkTypes,
                            SelectedClassID = model.ClassID,
                        };
                        await PushPageModel<DisciplineClassDiaryEditViewModel, Pages.Diaries.DisciplineClassDiaryEditPage>(diaryInit);
                    }
                }
            }
        }

        /// <summary>
        /// Callback from the picker. It refreshes the cards only when a different discipline is
        /// chosen, and it finishes synchronously by returning a completed task.
        /// </summary>
        private Task applySelection(ItemModel item)
        {
            if(this.SelectedFilter.SelectedID != item.ItemID)
            {
                this.SelectedFilter.SelectedID = item.ItemID;
                FilterCards();
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Converted data from the latest load that returned data; it is null before the first one.
        /// FilterCards, OpenClassDiary and the picker all read the disciplines and mark types from
        /// it.
        /// </summary>
        private DiaryDisciplineData DiaryData { get; set; }
    }
}
