/*
 * Drives the screen for editing one discipline's class diary, where each pupil's marks are shown
 * for one selected class and one selected lesson. Init takes the class lessons and mark types,
 * narrows the mark types to the class and discipline, and picks a starting lesson; assigning
 * DiarySelected rebuilds the pupil rows through changeSelectedDayList. The Update methods record
 * each edit in _ChangedMarkList and patch the marks held by selectedClassLesson, and Save posts
 * that list. The class picker, the day arrows and the add-mark-type picker all lead back into the
 * same rebuild, and Init must run first because the other members rely on the lists it sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Localization;
using SchoolApp.Base.Page;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Models.PickerModels;
using SchoolApp.RestService;
using SchoolApp.Resx;
using SchoolApp.Shared.Models;
using Acr.UserDialogs;
using SchoolApp.Synchronization;

namespace SchoolApp.ViewModels.Diaries
{
    public class DisciplineClassDiaryEditViewModel : BasePageModel
    {
        /// <summary>
        /// Current class choice of the class picker; applySelection compares against it so that
        /// picking the class already shown does nothing.
        /// </summary>
        private SelectedFilter SelectedFilter;
        int _DisciplineID = 0;
        /// <summary>
        /// Lessons grouped by class, taken from the init data; each entry carries the class pupils
        /// and its lessons, and a lesson is found by its Index.
        /// </summary>
        List<DiaryDisciplineClass> _DiaryDisciplineClassList = null;
        /// <summary>
        /// Class whose lessons are shown; Init replaces it with the first class when the requested
        /// ID is not in the list.
        /// </summary>
        int _SelectedClassID = 0;
        private DiarySelectedModel _DiarySelected = null;
        private string _SelectedTime = null;
        private List<PupilDiaryEdit> _FilteredItems = null;
        private bool _HasPreviousItem = false;
        private bool _HasNextItem = false;
        public List<MarkType> AllMarkTypes { get; set; } = null;
        public List<MarkType> ClassMarkTypes { get; set; } = null;
        /// <summary>
        /// Mark type columns for the current lesson. changeSelectedDayList rebuilds it, and
        /// applySelectedResult appends to it.
        /// </summary>
        public List<MarkType> FilteredMarkTypes = null;
        /// <summary>
        /// The setter rebuilds rows, columns and navigation flags, so assigning even the same model
        /// refreshes the whole lesson view.
        /// </summary>
        public DiarySelectedModel DiarySelected
        {
            get { return _DiarySelected; }
            set
            {
                _DiarySelected = value;
                RaisePropertyChanged("DiarySelected");
                changeSelectedDayList();
            }
        }
        public string SelectedTime
        {
            get { return _SelectedTime; }
            set
            {
                _SelectedTime = value;
                RaisePropertyChanged("SelectedTime");
            }
        }
        public List<PupilDiaryEdit> FilteredItems
        {
            get { return _FilteredItems; }
            set
            {
                _FilteredItems = value;
                RaisePropertyChanged("FilteredItems");
            }
        }
        public bool HasPreviousItem
        {
            get { return _HasPreviousItem; }
            set
            {
                _HasPreviousItem = value;
                RaisePropertyChanged("HasPreviousItem");
            }
        }
        public bool HasNextItem
        {
            get { return _HasNextItem; }
            set
            {
                _HasNextItem = value;
                RaisePropertyChanged("HasNextItem");
            }
        }
        /// <summary>
        /// Pending edits, one entry per lesson timetable ID, mark type and pupil. Switching lesson
        /// or class keeps them; only a successful Save replaces the list, so one save can carry
        /// edits from several lessons.
        /// </summary>
        List<DiaryLessonPupilMarkSaveModel> _ChangedMarkList = new List<DiaryLessonPupilMarkSaveModel>();
        public LessonType LessonType { get; set; }
        public bool ShowPupilNumbering { get; set; } = false;
        public bool ShowPupilPhoto { get; set; } = false;
        public List<PersonPhotoModel> PupilPhoto { get; set; } = null;
        /// <summary>
        /// Each read of these properties creates a new Command instance.
        /// </summary>
        public ICommand PreviousDayCommand => new Command(OnPreviousDay);
        public ICommand NextDayCommand => new Command(OnNextDay);
        public ClassCharacteristicsData ClassCharacteristicsData { get; private set; } = null;
        /// <summary>
        /// Expects a DisciplineClassDiaryEditInitData with at least one class, since the fallback
        /// reads element 0. Mark types are filtered before DiarySelected is assigned because that
        /// setter builds the columns from ClassMarkTypes.
        /// </summary>
        public override void Init(object initData)
        {
            base.Init(initData);
            var data = initData as DisciplineClassDiaryEditInitData;
            _DisciplineID = data.DisciplineID;
            _DiaryDisciplineClassList = data.DiaryDisciplineClassList;
            LessonType = data.LessonType;
            AllMarkTypes = data.MarkTypes;
            _SelectedClassID = data.SelectedClassID;
            // Example: with a requested class ID of 7 and list classes 3 and 5, the page opens on
            // class 3.
            if (!_DiaryDisciplineClassList.Any(x => x.ClassID == _SelectedClassID))
                _SelectedClassID = _DiaryDisciplineClassList[0].ClassID;
            FilterClassMarkTypes();
            // DiarySelected is still null here on a first Init, so GetFirstDate chooses by today's
            // date rather than by a previous Index.
            DiarySelected = GetFirstDate();


            //классы выбранного предмета
            FilterModel = new ItemFilterPickerModel();
            // One picker item per class in list order, so the picker offers exactly the classes
            // that have lesson data.
            var items = _DiaryDisciplineClassList.Select(x => new ItemModel { ItemID = x.ClassID, ItemName = x.ClassName, FilterType = SchoolApp.Synchronization.FilterType.None }).ToList();
            // The selected ID has already been corrected above, so the fallback to the first item
            // only matters if the lists differ.
            var model = items.FirstOrDefault(x => x.ItemID == _SelectedClassID) ?? items[0];
            SelectedFilter = new SelectedFilter
            {
                SelectedID = model.ItemID,
                SelectedType = model.FilterType
            };
            ((ItemFilterPickerModel)FilterModel).Init(items, model, LocalizationHelper.Class, LocalizationHelper.Classes, applySelection);
        }

        /// <summary>
        /// A null result leaves the previous ClassCharacteristicsData in place, so after a class
        /// switch the old class data can remain when the call returns nothing.
        /// </summary>
        private async Task FetchClassCharacteristics()
        {
            var data = await ServiceHelper.GetService<IPupilReportService>().GetClassCharacteristics(_SelectedClassID);
            if (data != null)
                ClassCharacteristicsData = data;
        }

        void FilterClassMarkTypes()
        {
            // A mark type applies when its class list is empty or contains the class, and its
            // discipline list is empty or contains the discipline. Example: ClassIDs [4] with
            // DisciplineIDs [] is kept for class 4 in any discipline and dropped for class 5.
            ClassMarkTypes = AllMarkTypes.Where(x => (!x.ClassIDs.Any() || x.ClassIDs.Contains(_SelectedClassID)) && (!x.DisciplineIDs.Any() || x.DisciplineIDs.Contains(_DisciplineID))).ToList();
            // The most specific default wins: class-bound defaults sort before general ones, then
            // discipline-bound before general.
            var defaultType = ClassMarkTypes
                    .OrderByDescending(x => x.ClassIDs.Any())
                    .ThenByDescending(x => x.DisciplineIDs.Any())
                    .FirstOrDefault(x => x.IsDefault);
            // Keeps every non-default type and only the chosen default, so at most one default
            // remains. Example: default A with no class list and default B bound to class 5; for
            // class 5 only B stays.
            ClassMarkTypes = ClassMarkTypes.Where(x => x.IsDefault == false || x.ID == defaultType?.ID).ToList();
        }


        /// <summary>
        /// Puts a single add button in the top menu, which opens the mark type picker, then loads
        /// class characteristics for the current class.
        /// </summary>
        public async override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            var commands = new List<TopMenuCommand>
            {
                new TopMenuCommand("\uF067", new Command(async () => await OnMarkTypeAdd())),
            };
            TopMenuCommands = commands;
            await FetchClassCharacteristics();
        }
        /// <summary>
        /// Missing school or person settings count as off, and photos are fetched only when they
        /// will be shown.
        /// </summary>
        public async Task InitPupilSettings()
        {
            var session = ServiceHelper.GetService<ISession>();
            var settings = session.School.SchoolSettings;
            ShowPupilNumbering = settings?.PersonSettings?.ShowPupilNumbering ?? false;
            ShowPupilPhoto = settings?.PersonSettings?.ShowPupilPhoto ?? false;
            PupilPhoto = ShowPupilPhoto ? await ServiceHelper.GetService<IPupilService>().GetPupilPhoto() : null;
        }
        protected override async void OnSave()
        {
            await Save();
        }
        /// <summary>
        /// Sends every pending edit with the page LessonType. When the response Content is true, it
        /// clears the pending list, disables Save and hooks the current rows again so the next edit
        /// enables Save. On a false or null response nothing is cleared, so a retry sends the same
        /// edits.
        /// </summary>
        private async Task Save()
        {
            // The loading dialog stays open until the using block ends, including the success
            // handling.
            using (UserDialogs.Instance.Loading(ResourceStrings.Saving))
            {
                if ((await ServiceHelper.GetService<IDiaryService>().SaveClassDiaryList(LessonType, _ChangedMarkList))?.Content ?? false)
                {
                    _ChangedMarkList = new List<DiaryLessonPupilMarkSaveModel>();
                    IsSaveEnabled = false;
                    FilteredItems.ForEach(x => {
                        x.TrackChanges = true;
                        x.OnChanged = () => IsSaveEnabled = true;
                        x.PupilDiaryMarkList.ForEach(p => { 
                            p.TrackChanges = true;
                            p.OnChanged = () => IsSaveEnabled = true;
                        });
                    });
                }
            }
        }
        /// <summary>
        /// Lesson currently on screen, set by changeSelectedDayList. The Update methods read its
        /// ClassTimetableID and change its mark list in place, so they expect a lesson to be
        /// selected.
        /// </summary>
        Models.DiaryDisciplineClassLesson selectedClassLesson = null;
        /// <summary>
        /// Stores a numeric mark. First it upserts the pending entry for this lesson, type and
        /// pupil, keeping a null mark as an entry. Then it mirrors the edit locally: it updates an
        /// existing mark, removes it when the mark is null, or adds it when it is new. Example:
        /// setting 5 then clearing it leaves one pending entry with Mark null and no local mark.
        /// </summary>
        public void UpdateMark(int pupilID, int markTypeID, int? mark, string comment, List<int> classCharacteristicIDs)
        {
            //заполним общую коллекцию измененных оценок
            var markSave = _ChangedMarkList.FirstOrDefault(x => x.ClassLessonTimetableID == selectedClassLesson.ClassTimetableID && x.MarkTypeID == markTypeID && x.PupilID == pupilID);
            // Repeated edits of the same cell overwrite one entry, so only the latest value is
            // sent.
            if (markSave != null)
            {
                markSave.Mark = mark;
                markSave.Comment = comment;
                markSave.ClassCharacteristicIDs = classCharacteristicIDs;
            }
            else
            {
                _ChangedMarkList.Add(new DiaryLessonPupilMarkSaveModel
                {
                    Mark = mark,
                    Comment = comment,
                    ClassCharacteristicIDs = classCharacteristicIDs,
                    MarkTypeID = markTypeID,
                    PupilID = pupilID,
                    ClassLessonTimetableID = selectedClassLesson.ClassTimetableID
                });
            }
            //обновим текущую запись
            var pupilMark = selectedClassLesson.DiaryLessonPupilMarkList.FirstOrDefault(x => x.PupilID == pupilID && x.MarkTypeID == markTypeID);
            if (pupilMark != null)
            {
                // The local list holds only marks that have a value, which changeSelectedDayList
                // later reads to fill cells and choose columns.
                if (mark.HasValue) //если выставили оценку, то обновим
                {
                    pupilMark.Mark = mark.Value;
                    pupilMark.Comment = comment;
                    pupilMark.ClassCharacteristicIDs = classCharacteristicIDs;
                }
                else //если убрали оценку, то удалим из коллекции
                {
                    selectedClassLesson.DiaryLessonPupilMarkList.Remove(pupilMark);
                }
            }
            else if (mark.HasValue) //если выставили новую оценку - добавили в коллекцию
            {
                selectedClassLesson.DiaryLessonPupilMarkList.Add(new DiaryLessonPupilMark
                {
                    MarkTypeID = markTypeID,
                    Mark = mark.Value,
                    Comment = comment,
                    ClassCharacteristicIDs = classCharacteristicIDs,
                    PupilID = pupilID
                });
            }
        }
        /// <summary>
        /// Same flow as UpdateMark for mark types whose marks are picked from a list of values: the
        /// choice is stored as MarkTypeValueID, and a null ID removes the local mark.
        /// </summary>
        public void UpdateMarkString(int pupilID, int markTypeID, int? markTypeValueID, string comment, List<int> classCharacteristicIDs)
        {
            //заполним общую коллекцию измененных оценок
            var markSave = _ChangedMarkList.FirstOrDefault(x => x.ClassLessonTimetableID == selectedClassLesson.ClassTimetableID && x.MarkTypeID == markTypeID && x.PupilID == pupilID);
            // An existing pending entry keeps its other fields; only the value, comment and
            // characteristics change.
            if (markSave != null)
            {
                markSave.MarkTypeValueID = markTypeValueID;
                markSave.Comment = comment;
                markSave.ClassCharacteristicIDs = classCharacteristicIDs;
            }
            else
            {
                _ChangedMarkList.Add(new DiaryLessonPupilMarkSaveModel
                {
                    MarkTypeValueID = markTypeValueID,
                    MarkTypeID = markTypeID,
                    Comment = comment,
                    ClassCharacteristicIDs = classCharacteristicIDs,
                    PupilID = pupilID,
                    ClassLessonTimetableID = selectedClassLesson.ClassTimetableID
                });
            }
            //обновим текущую запись
            var pupilMark = selectedClassLesson.DiaryLessonPupilMarkList.FirstOrDefault(x => x.PupilID == pupilID && x.MarkTypeID == markTypeID);
            if (pupilMark != null)
            {
                if (markTypeValueID.HasValue) //если выставили оценку, то обновим
                {
                    pupilMark.MarkTypeValueID = markTypeValueID.Value;
                    pupilMark.Comment = comment;
                    pupilMark.ClassCharacteristicIDs = classCharacteristicIDs;
                }
                else //если убрали оценку, то удалим из коллекции
                {
                    selectedClassLesson.DiaryLessonPupilMarkList.Remove(pupilMark);
                }
            }
            else if (markTypeValueID.HasValue) //если выставили новую оценку - добавили в коллекцию
            {
                selectedClassLesson.DiaryLessonPupilMarkList.Add(new DiaryLessonPupilMark
                {
                    MarkTypeID = markTypeID,
                    MarkTypeValueID = markTypeValueID.Value,
                    Comment = comment,
                    ClassCharacteristicIDs = classCharacteristicIDs,
                    PupilID = pupilID
                });
            }
        }
        /// <summary>
        /// Changes only the comment. A new pending entry also carries the cell's current mark and
        /// value ID, so the saved entry matches the cell; the local copy changes only when a mark
        /// already exists for that pupil and type.
        /// </summary>
        public void UpdateComment(int pupilID, int markTypeID, int? mark, int? markTypeValueID, string comment)
        {
            //заполним общую коллекцию измененных оценок
            var markSave = _ChangedMarkList.FirstOrDefault(x => x.ClassLessonTimetableID == selectedClassLesson.ClassTimetableID && x.MarkTypeID == markTypeID && x.PupilID == pupilID);
            if (markSave != null)
            {
                markSave.Comment = comment;
            }
            else
            {
                _ChangedMarkList.Add(new DiaryLessonPupilMarkSaveModel
                {
                    MarkTypeValueID = markTypeValueID,
                    MarkTypeID = markTypeID,
                    Mark = mark,
                    Comment = comment,
                    PupilID = pupilID,
                    ClassLessonTimetableID = selectedClassLesson.ClassTimetableID
                });
            }
            //обновим текущую запись
            var pupilMark = selectedClassLesson.DiaryLessonPupilMarkList.FirstOrDefault(x => x.PupilID == pupilID && x.MarkTypeID == markTypeID);
            if (pupilMark != null)
            {
                pupilMark.Comment = comment;
            }
        }

        /// <summary>
        /// Rebuilds the view for the lesson whose Index matches DiarySelected in the selected
        /// class. A mark type list passed in is used as the columns as given; without it the
        /// columns are computed from the lesson marks.
        /// </summary>
        private void changeSelectedDayList(List<MarkType> filteredMarkTypes = null)
        {
            selectedClassLesson = _DiaryDisciplineClassList?.FirstOrDefault(x => x.ClassID == _SelectedClassID)?.DiaryDisciplineClassList?.FirstOrDefault(x => x.Index == DiarySelected.Index);
            if (selectedClassLesson != null)
            {
                // Date text in the current culture's month form, joined by a comma to a start-end
                // range when both times exist; with only one time present the range is left out.
                SelectedTime = selectedClassLesson.Day?.ToString("d MMMM") ?? "";
                string time = null;
                if (selectedClassLesson.StartTime.HasValue)
                    if (selectedClassLesson.EndTime.HasValue)
                        time = DatetimeHelper.ToTimeString(selectedClassLesson.StartTime.Value) + " - " + DatetimeHelper.ToTimeString(selectedClassLesson.EndTime.Value);

                if (!string.IsNullOrEmpty(SelectedTime) && !string.IsNullOrEmpty(time))
                    SelectedTime = SelectedTime + ", " + time;
                else if (!string.IsNullOrEmpty(time))
                    SelectedTime = time;

                var cl = _DiaryDisciplineClassList?.FirstOrDefault(x => x.ClassID == _SelectedClassID);
                
                // Mark type IDs that already have marks in this lesson; they decide which
                // non-default columns appear.
                var markTypeIDs = selectedClassLesson.DiaryLessonPupilMarkList.Select(x => x.MarkTypeID);
                // Columns are the class types that have marks here plus the default, with the
                // default first. Example: a default type D and marks of type 9 give columns D, 9.
                FilteredMarkTypes = filteredMarkTypes ?? ClassMarkTypes?.Where(x => markTypeIDs.Contains(x.ID) || x.IsDefault).OrderByDescending(x => x.IsDefault).ToList() ?? new List<MarkType>();
                
                if (cl != null)
                {
                    // One row per class pupil, sorted by full name, with one cell per column
                    // filled from that pupil's mark of that type, or left empty.
                    FilteredItems = cl.ClassPupilList?.OrderBy(x => x.FullName).Select(x => new PupilDiaryEdit
                    {
                        PupilId = x.ID,
                        FullName = x.FullName,
                        PupilDiaryMarkList = FilteredMarkTypes.Select(m =>
                        {
                            //ищем оценку
                            var pupilMark = selectedClassLesson.DiaryLessonPupilMarkList?.FirstOrDefault(v => v.MarkTypeID == m.ID && v.PupilID == x.ID);
                            string markValue = null;
                            if(pupilMark is not null)
                            {
                                // A value-list mark shows the name of the chosen value; otherwise
                                // the cell shows the numeric mark as text.
                                if (pupilMark.MarkTypeValueID.HasValue) //если массив значения
                                    markValue = ClassMarkTypes?.FirstOrDefault(mt => mt.ID == pupilMark.MarkTypeID)?.Values?.FirstOrDefault(mt => mt.ID == pupilMark.MarkTypeValueID)?.Name;
                                else
                                    markValue = pupilMark.Mark.ToString();
                            }
                            //возвращаем модель для отображения
                            return new PupilDiaryMark
                            {
                                Color = m.Color,
                                Mark = pupilMark?.Mark,
                                MarkTypeValueID = pupilMark?.MarkTypeValueID,
                                MarkValue = markValue,
                                Comment = pupilMark?.Comment,
                                MarkTypeID = m.ID,
                                PupilMarkId = pupilMark?.ClassTimetablePupilMarkID,
                                EducationalPlanID = selectedClassLesson.EducationalPlanID,
                                Type = m.Type,
                                Values = m.Values,
                                ClassCharacteristicIDs = pupilMark?.ClassCharacteristicIDs ?? new List<int>()
                            };
                        }).ToList(),
                    }).ToList();
                }

                // The flags only check whether any lesson of the class has a smaller or larger
                // Index, so gaps in the Index sequence do not matter.
                HasPreviousItem = _DiaryDisciplineClassList?.FirstOrDefault(x => x.ClassID == _SelectedClassID)?.DiaryDisciplineClassList?.Where(x => x.Index < DiarySelected.Index)?.Any() ?? false;
                HasNextItem = _DiaryDisciplineClassList?.FirstOrDefault(x => x.ClassID == _SelectedClassID)?.DiaryDisciplineClassList?.Where(x => x.Index > DiarySelected.Index)?.Any() ?? false;
                
                // The change hooks are attached after all rows and cells are built; each one
                // enables Save, including on the rows rebuilt after a save.
                if (FilteredItems != null)
                {
                    FilteredItems.ForEach(x => 
                    {
                        x.TrackChanges = true;
                        x.OnChanged = () => IsSaveEnabled = true;
                        x.PupilDiaryMarkList.ForEach(p =>
                        {
                            p.TrackChanges = true;
                            p.OnChanged = () => IsSaveEnabled = true;
                        });
                    });
                }
                else
                {
                    FilteredItems = new List<PupilDiaryEdit>();
                }

                // Lets the view react after a rebuild; it is not raised when no lesson matches.
                OnItemsFiltered?.Invoke();
            }
            else
            {
                // With no matching lesson the rows are emptied, while SelectedTime and the
                // navigation flags keep their earlier values.
                FilteredItems = new List<PupilDiaryEdit>();
            }
        }

        public System.Action OnItemsFiltered;

        /// <summary>
        /// Offers the class mark types that are not already columns. For plan lessons it also
        /// leaves out a type whose LastEditableDate falls after the lesson day; a missing date on
        /// either side lets the type through. Example: last editable on the 10th and lesson on the
        /// 8th excludes it.
        /// </summary>
        private async Task OnMarkTypeAdd()
        {
            List<ItemModel> items = new();
            if (LessonType == LessonType.Plan)
            {
                items = ClassMarkTypes
                            .Where(x => !FilteredMarkTypes.Any(f => f.ID == x.ID) && (x.LastEditableDate == null || DiarySelected.Day == null || DiarySelected.Day.Value >= x.LastEditableDate))
                            .Select(x => new ItemModel { ItemID = x.ID, ItemName = x.Name, FilterType = SchoolApp.Synchronization.FilterType.None }).ToList();
            }
            else 
            {
                // Other lesson types skip the date check, so every class type not yet shown is
                // offered.
                items = ClassMarkTypes
                            .Where(x => !FilteredMarkTypes.Any(f => f.ID == x.ID))
                            .Select(x => new ItemModel { ItemID = x.ID, ItemName = x.Name, FilterType = SchoolApp.Synchronization.FilterType.None }).ToList();
            }           
            // The picker opens only when something is left to add.
            if (items.Any())
            {
                var model = new ItemFilterPickerModel();
                model.Init(items, null, ResourceStrings.MarkType, ResourceStrings.MarkTypes, applySelectedResult);
                await (CurrentPage as BasePage).ShowPicker(model);
            }
        }

        /// <summary>
        /// Appends the picked type and rebuilds with that list, so the new column appears even
        /// without marks. Rows come from selectedClassLesson, which already holds local edits, so
        /// unsaved values stay visible.
        /// </summary>
        private Task applySelectedResult(ItemModel selectedItem)
        {
            var newMarkType = ClassMarkTypes.FirstOrDefault(x => x.ID == selectedItem.ItemID);
            FilteredMarkTypes.Add(newMarkType);
            changeSelectedDayList(FilteredMarkTypes);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Runs only for a different class. Order matters: class ID first, then mark types, then
        /// the lesson, since GetFirstDate and the rebuild both read them. The DiarySelected setter
        /// already rebuilds, so the next call rebuilds a second time.
        /// </summary>
        private async Task applySelection(ItemModel item)
        {
            if (SelectedFilter.SelectedID != item.ItemID)
            {
                SelectedFilter.SelectedID = item.ItemID;
                _SelectedClassID = item.ItemID;
                FilterClassMarkTypes();
                DiarySelected = GetFirstDate();
                changeSelectedDayList();
                await FetchClassCharacteristics();
            }
        }

        /// <summary>
        /// Moves to the lesson with the largest Index below the current one; with none, it assigns
        /// the current model again, which still rebuilds. The new model carries Index and Name but
        /// no Day.
        /// </summary>
        private void OnPreviousDay()
        {
            if (DiarySelected != null)
            {
                var currentDiarySelected = DiarySelected;
                var dayNext = _DiaryDisciplineClassList
                                .FirstOrDefault(x => x.ClassID == _SelectedClassID)
                                ?.DiaryDisciplineClassList.Where(x => x.Index < currentDiarySelected.Index);
                if (dayNext != null && dayNext.Any())
                {
                    var dayNextOrderByDay = dayNext.OrderBy(x => x.Index).Last();
                    currentDiarySelected = new DiarySelectedModel { Index = dayNextOrderByDay.Index, Name = dayNextOrderByDay.Name };
                }
                DiarySelected = currentDiarySelected;
            }
        }

        /// <summary>
        /// Moves to the lesson with the smallest Index above the current one, otherwise keeps the
        /// current one.
        /// </summary>
        private void OnNextDay()
        {
            if (DiarySelected != null)
            {
                var currentDiarySelected = DiarySelected;
                var dayNext = _DiaryDisciplineClassList.FirstOrDefault(x => x.ClassID == _SelectedClassID)?.DiaryDisciplineClassList.Where(x => x.Index > currentDiarySelected.Index);
                if (dayNext.Any())
                {
                    var dayNextOrderByDay = dayNext.OrderBy(x => x.Index).First();
                    currentDiarySelected = new DiarySelectedModel { Index = dayNextOrderByDay.Index, Name = dayNextOrderByDay.Name };
                }
                DiarySelected = currentDiarySelected;
            }
        }

        /// <summary>
        /// Picks the lesson to show. With a selection it takes the largest Index at or below the
        /// current one, or else the smallest above it. Example: current 3 and new class Indexes 2
        /// and 4 gives 2. Without a selection it goes by today's date, and the first listed lesson
        /// is the last fallback.
        /// </summary>
        private DiarySelectedModel GetFirstDate()
        {
            if (_DiaryDisciplineClassList != null)
            {
                var classDiary = _DiaryDisciplineClassList.FirstOrDefault(x => x.ClassID == _SelectedClassID);
                if (classDiary != null)
                {
                    if (DiarySelected != null)
                    {
                        var dayPrevious = classDiary.DiaryDisciplineClassList?.Where(x => x.Index <= DiarySelected.Index);
                        if (dayPrevious != null && dayPrevious.Any())
                        {
                            var dayPreviousOrderByDay = dayPrevious.OrderBy(x => x.Index).Last();
                            return new DiarySelectedModel { Index = dayPreviousOrderByDay.Index, Day = dayPreviousOrderByDay.Day, Name = dayPreviousOrderByDay.Name };
                        }

                        var currentDay = classDiary.DiaryDisciplineClassList?.Where(x => x.Index >= DiarySelected.Index);
                        if (currentDay != null && currentDay.Any())

                        {
                            var currentOrderByDay = currentDay.OrderBy(x => x.Index).First();
                            return new DiarySelectedModel { Index = currentOrderByDay.Index, Day = currentOrderByDay.Day, Name = currentOrderByDay.Name };
                        }
                    }
                    else
                    {
                        // Today is midnight, so every lesson dated today or earlier counts as
                        // present. Example: yesterday at Index 4 and tomorrow at Index 5 gives 4.
                        var now = DateTime.Today;
                        var dayPresent = classDiary.DiaryDisciplineClassList?.Where(x => (x.Day.HasValue && x.StartTime.HasValue && (x.Day.Value.Date.Add(x.StartTime.Value) <= now)) || (x.Day.HasValue && (x.Day.Value.Date <= now)));
                        if (dayPresent != null && dayPresent.Any())
                        {
                            var dayPresentOrderByDay = dayPresent.OrderBy(x => x.Index).Last();
                            return new DiarySelectedModel { Index = dayPresentOrderByDay.Index, Day = dayPresentOrderByDay.Day, Name = dayPresentOrderByDay.Name };
                        }

                        // Reached only when no lesson is dated on or before today; the earliest
                        // future lesson by Index is used.
                        var dayFoward = classDiary.DiaryDisciplineClassList?.Where(x => (x.Day.HasValue && x.StartTime.HasValue && (x.Day.Value.Date.Add(x.StartTime.Value) >= now)) || (x.Day.HasValue && (x.Day.Value.Date >= now)));
                        if (dayFoward != null && dayFoward.Any())
                        {
                            var dayFowardOrderByDay = dayFoward.OrderBy(x => x.Index).First();
                            return new DiarySelectedModel { Index = dayFowardOrderByDay.Index, Day = dayFowardOrderByDay.Day, Name = dayFowardOrderByDay.Name };
                        }
                    }

                    // Covers lessons without a Day, which neither date query can match; list order
                    // is used here, not Index.
                    if (classDiary.DiaryDisciplineClassList != null && classDiary.DiaryDisciplineClassList.Any())
                    {
                        var first = classDiary.DiaryDisciplineClassList.First();
                        return new DiarySelectedModel { Index = first.Index, Day = first.Day, Name = first.Name };
                    }
                }
            }
            // An empty model is returned when the class is missing or has no lessons.
            return new DiarySelectedModel();
        }
    }
}
