/*
 * Lists a pupil's lessons in one course and opens lesson content, homework, tests, marks and
 * comments from them. Init stores the course and pupil and reads the test right and the
 * mark-comment setting. Each time the view appears, the course data is fetched and refreshItems
 * rebuilds Items from it. In a consecutive course, IsLessonEditable allows a lesson only when it
 * is first or the one before it is overall completed. After homework, a test popup or a lesson
 * completion, VerifyLesson asks the server for the lesson status and can mark the item complete,
 * which unlocks the next lesson.
 */
using SchoolApp.Base.Popups;
using Acr.UserDialogs;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Page;
using SchoolApp.Base.RestService;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Pages.Lessons;
using SchoolApp.Pages.Diaries;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Shared.Helpers;
using SchoolApp.Shared.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using PupilCourseLessonModel = SchoolApp.Models.PupilCourseLessonModel;
using DaybookLessonTestModel = SchoolApp.Models.DaybookLessonTestModel;

namespace SchoolApp.ViewModels.Course
{
    public class PupilCourseViewModel : BasePageModel
    {
        ObservableCollection<PupilCourseLessonModel> _Items;

        public ObservableCollection<PupilCourseLessonModel> Items
        {
            get { return _Items; }
            set { _Items = value; RaisePropertyChanged("Items"); }
        }

        /// <summary>
        /// Comes from the HomeworkTests right; when it is false, refreshItems leaves every
        /// ClassTest and HomeworkTest null.
        /// </summary>
        bool _IsTestEnabled;
        public bool IsTestEnabled
        {
            get { return _IsTestEnabled; }
            set { _IsTestEnabled = value; RaisePropertyChanged("IsTestEnabled"); }
        }
        
        PupilCourseModel _CourseInfo;
        public PupilCourseModel CourseInfo
        {
            get { return _CourseInfo; }
            set { _CourseInfo = value; RaisePropertyChanged("CourseInfo"); }
        }

        int _PupilID;
        PupilClassCourseData _PupilClassCourseData;
        bool _IsConsecutive;

        /// <summary>
        /// Read from the school's education settings; a null anywhere in that chain gives false,
        /// and mark comments are then shown as empty strings.
        /// </summary>
        bool _ShowMarkComment;

        public override void Init(object initData)
        {
            // Items starts empty so the view has a collection to bind to before the data loads.
            Items = new ObservableCollection<PupilCourseLessonModel>();
            base.Init(initData);
            // initData must be a PupilCourseViewInitData; any other object leaves data null, and
            // the next line throws.
            PupilCourseViewInitData data = initData as PupilCourseViewInitData;
            CourseInfo = data.CourseInfo;
            _PupilID = data.PupilID;
            IsTestEnabled = HasRight(Right.HomeworkTests);
            _ShowMarkComment = ServiceHelper.GetService<ISession>().School?.SchoolSettings?.EducationSettings?.ShowMarkComment ?? false;
        }

        /// <summary>
        /// Runs on every appearance, so returning from a page or popup reloads the course. When the
        /// service passes null to the callback, the previous data and list are kept.
        /// </summary>
        public override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            using (new BusyHelper(this, ResourceStrings.View_Loading))
            {
                await ServiceHelper.GetService<IClassCourseService>().GetPupilClassCourse(_PupilID, CourseInfo.ID, (pupilClassCourseData) =>
                {
                    if (pupilClassCourseData != null)
                    {
                        _PupilClassCourseData = pupilClassCourseData;
                        refreshItems();
                    }
                });
            }
        }

        /// <summary>
        /// Builds lesson items ordered by Index, derives IsOverallCompleted for each one, and then
        /// refills Items in place.
        /// </summary>
        private void refreshItems()
        {
            if (_PupilClassCourseData != null)
            {
                _IsConsecutive = _PupilClassCourseData.IsConsecutive;
                // Each Topic is prefixed with its index; for example, Index 3 with topic Fractions
                // becomes "3. Fractions".
                var pupilLessons = _PupilClassCourseData.CourseLessonList.OrderBy(x => x.Index).Select(x =>
                {
                    // Each mark shows MarkTypeValueName when present, otherwise the number. Its
                    // color is parsed with FromArgb and falls back to black. Only the first class
                    // test and the first homework test of a lesson are kept.
                    var item = new PupilCourseLessonModel()
                    {
                        ID = x.ID,
                        LessonID = x.LessonID,
                        Index = x.Index,
                        Topic = x.Index.ToString() + ". " + x.Topic,
                        IsCompleted = x.IsCompleted,


                        Marks = x.Marks.Select(m => new PupilDisciplineDiaryMark
                        {
                            Topic = x.Topic,
                            Day = m.Day,
                            Mark = m.MarkTypeValueName ?? m.Mark.ToString(),
                            Comment = _ShowMarkComment ? m.Comment : string.Empty,
                            MarkColor = m.Color != null ? Microsoft.Maui.Graphics.Color.FromArgb(m.Color) : Microsoft.Maui.Graphics.Colors.Black,
                            MarkName = m.MarkTypeName,
                            MaximumMark = m.MaximumMark?.ToString() ?? null
                        }).ToList(),
                        Comment = x.Comment,
                        ClassTest = IsTestEnabled && x.ClassTestModels?.Any() == true ? convertToTestModel(x.ClassTestModels.FirstOrDefault()) : null,
                        HomeworkTest = IsTestEnabled && x.HomeworkTestModels?.Any() == true ? convertToTestModel(x.HomeworkTestModels.FirstOrDefault()) : null,
                        ItemHomework = TimetableItemHomework.FromModel(x.Homework),
                        HasItemHomework = x.Homework != null && !string.IsNullOrEmpty(x.Homework.Homework),
                        HasItemCourseInfo = (x.Files?.Any() == true) || x.CourseLesson?.StorageURL != null,
                        CourseLessonURL = x.CourseLesson != null ? RestServiceClient.GetSiteURL(x.CourseLesson.StorageURL) : null,
                        CourseLessonFiles = x?.Files
                    };
                    return item;
                }).ToList();
                foreach (var item in pupilLessons)
                {
                    // Homework counts as done when there is none, or when it has answer text or at
                    // least one file. Tests count as done when each one is absent or completed.
                    // For example, a lesson with IsCompleted true but homework without any answer
                    // stays not overall complete.
                    bool homeworkCompleted = !item.HasItemHomework || (!string.IsNullOrEmpty(item.ItemHomework?.HomeworkAnswer) || (item.ItemHomework?.Files?.Any() == true));
                    bool textCompleted = (item.ClassTest == null || item.ClassTest.IsCompleted) && (item.HomeworkTest == null || item.HomeworkTest.IsCompleted);
                    item.IsOverallCompleted = homeworkCompleted && textCompleted && item.IsCompleted;
                }

                // Reusing the existing collection keeps the same bound instance, and the view sees
                // Clear and Add notifications.
                if (Items == null)
                {
                    Items = new ObservableCollection<PupilCourseLessonModel>(pupilLessons);
                }
                else
                {
                    Items.Clear();

                    foreach (var item in pupilLessons)
                    {
                        Items.Add(item);
                    }
                }
            }
            else
            {
                // Without course data, the list is emptied rather than left holding old lessons.
                if (Items == null)
                {
                    Items = new ObservableCollection<PupilCourseLessonModel>();
                }
                else
                {
                    Items.Clear();
                }
            }
        }

        public ICommand ShowCommentCommand
        {
            // Each command getter builds a new Command; the handler receives the item bound to the
            // tapped row.
            get { return new Command<PupilCourseLessonModel>(OnShowComment); }
        }

        public ICommand ShowMarksCommand
        {
            get { return new Command<PupilCourseLessonModel>(OnShowMarks); }
        }

        public ICommand EditHomeworkCommand
        {
            get { return new Command<PupilCourseLessonModel>(OnEditHomework); }
        }

        public ICommand ShowLessonCommand
        {
            get { return new Command<PupilCourseLessonModel>(OnShowLesson); }
        }

        public ICommand LessonClassTestCommand
        {
            get { return new Command<DaybookLessonTestModel>(OnLessonClassTest); }
        }

        public ICommand LessonHomeworkTestCommand
        {
            get { return new Command<DaybookLessonTestModel>(OnLessonHomeworkTest); }
        }

        /// <summary>
        /// Green marks a completed test in status Available, Completed or Reviewed; orange marks
        /// one in those statuses that is not completed; grey marks any other status. For example, a
        /// Reviewed test with PupilPoint 7 and MaximunPoint 10 gets Additionalnfo "(7/10)".
        /// </summary>
        private DaybookLessonTestModel convertToTestModel(Shared.Models.DaybookLessonTestModel model)
        {
            DaybookLessonTestModel result = new DaybookLessonTestModel()
            {
                IsCompleted = model.IsCompleted,
                TestDescription = model.TestDescription,
                TestName = model.TestName,
                TestID = model.TestID,
                TestPupilID = model.TestPupilID,
                Status = model.Status,
                TestColor = (model.Status == LessonTestStatus.Available || model.Status == LessonTestStatus.Completed || model.Status == LessonTestStatus.Reviewed) ? model.IsCompleted ? "#27c24c" : "#ff902b" : "#91919c"
            };
            // Reviewed tests always show points, whether or not they have a due date. Available
            // and Completed tests show the short due date when one is set and nothing otherwise.
            // Other statuses get no extra info.
            if (model.Status == LessonTestStatus.Available || model.Status == LessonTestStatus.Completed || model.Status == LessonTestStatus.Reviewed)
            {
                if (model.DueDate == null)
                {
                    if (model.Status == LessonTestStatus.Reviewed)
                    {
                        result.Additionalnfo = $"({model.PupilPoint}/{model.MaximunPoint})";
                    }
                }
                else
                {
                    if (model.Status == LessonTestStatus.Reviewed)
                    {
                        result.Additionalnfo = $"({model.PupilPoint}/{model.MaximunPoint})";
                    }
                    else
                    {
                        result.Additionalnfo = $"({model.DueDate.Value.ToShortDateString()})";
                    }
                }
            }
            return result;
        }

        void OnShowComment(PupilCourseLessonModel model)
        {
            UserDialogs.Instance.Alert(new AlertConfig()
            {
                OkText = ResourceStrings.OK,
                Message = model.Comment,
                Title = ResourceStrings.LessonSComment
            });
        }

        async void OnShowMarks(PupilCourseLessonModel model)
        {
            // The marks popup opens only when the lesson has at least one mark; otherwise a tap
            // does nothing.
            if (model?.Marks?.Any() == true) {
                await PopupPageNavigation.NavigateAsync<PupilMarkPopupPage>(new PupilMarkPopupPage(new PupilMarkViewModel(model.Marks)));
            }
        }

        async void OnEditHomework(PupilCourseLessonModel model)
        {
            // In a consecutive course, a locked lesson shows a toast instead of opening the answer
            // page.
            if (IsLessonEditable(model))
            {
                await PageNavigation.NavigateAsync<LessonHomeworkAnswerViewModel, LessonHomeworkAnswerPage>(new LessonHomeworkInitialModel()
                {
                    ApplyAction = async (homework) =>
                    {
                        // Only the homework object is replaced here; HasItemHomework is not
                        // recomputed, and the item becomes complete only if VerifyLesson's server
                        // check says so.
                        model.ItemHomework = homework;
                        await VerifyLesson(model.ID);
                    },
                    ItemHomework = model.ItemHomework,
                    LessonType = LessonType.Online,
                    TimetableID = model.ID,
                    IsLastHomework = false
                });
            }
            else
            {
                UserDialogs.Instance.Toast(ResourceStrings.ThisCourseShouldBePassedLessonByLesson, TimeSpan.FromSeconds(Session.USERDIALOGS_TOAST_DURATION));
            }
        }

        async void OnLessonClassTest(DaybookLessonTestModel model)
        {
            // Tests in any other status only show a toast saying the test is not available yet.
            if (model.Status == LessonTestStatus.Available || model.Status == LessonTestStatus.Completed || model.Status == LessonTestStatus.Reviewed)
            {
                // Finds the lesson that owns this test by TestPupilID. When none matches, item is
                // null: IsLessonEditable then returns false in a consecutive course, and otherwise
                // the popup opens without a status check on close.
                var item = Items.FirstOrDefault(x => x.ClassTest != null && x.ClassTest.TestPupilID == model.TestPupilID);
                await OnLessonTest(item, model);
            }
            else
            {
                UserDialogs.Instance.Toast(ResourceStrings.ThisTestIsNotAvailableYet, TimeSpan.FromSeconds(Session.USERDIALOGS_TOAST_DURATION));
            }
        }

        async void OnLessonHomeworkTest(DaybookLessonTestModel model)
        {
            if (model.Status == LessonTestStatus.Available || model.Status == LessonTestStatus.Completed || model.Status == LessonTestStatus.Reviewed)
            {
                var item = Items.FirstOrDefault(x => x.HomeworkTest != null && x.HomeworkTest.TestPupilID == model.TestPupilID);
                await OnLessonTest(item, model);
            }
            else
            {
                UserDialogs.Instance.Toast(ResourceStrings.ThisTestIsNotAvailableYet, TimeSpan.FromSeconds(Session.USERDIALOGS_TOAST_DURATION));
            }
        }

        async System.Threading.Tasks.Task OnLessonTest(PupilCourseLessonModel item, DaybookLessonTestModel model)
        {
            if (IsLessonEditable(item))
            {
                // reviewMode is 1 only for Reviewed tests. For example, an Available test with
                // TestPupilID 42 opens
                // /PupilLesson/TestQuestion?testID=42&reviewMode=0&isMobile=true.
                var webPopup = new WebPopupPage(new WebViewModel($"/PupilLesson/TestQuestion?testID={model.TestPupilID}&reviewMode={(model.Status == LessonTestStatus.Reviewed ? "1" : "0")}&isMobile=true", ResourceStrings.Test));
                if (item != null)
                {
                    // The test is taken inside the web page, so the lesson status is checked again
                    // when the popup closes.
                    webPopup.Disappearing += async (sender, e) =>
                    {
                        await VerifyLesson(item.ID);
                    };
                }
                await PopupPageNavigation.NavigateAsync<WebPopupPage>(webPopup);
            }
            else
            {
                UserDialogs.Instance.Toast(ResourceStrings.ThisCourseShouldBePassedLessonByLesson, TimeSpan.FromSeconds(Session.USERDIALOGS_TOAST_DURATION));
            }
        }

        async void OnShowLesson(PupilCourseLessonModel model)
        {
            // Lessons with neither a URL nor any files do nothing at all, not even show a toast; a
            // locked lesson that has content shows the lesson-by-lesson toast.
            if ((model.CourseLessonURL != null || (model.CourseLessonFiles != null && model.CourseLessonFiles.Any())) && IsLessonEditable(model))
            {
                // Nothing opens when the connection check returns false.
                if (RestServiceClient.VerifyConnection(ConnectionMissingAction.ConnectionMessage, true, "OnShowLessonView"))
                {
                    var viewModel = new WebViewViewModel()
                    {
                        HeaderText = ResourceStrings.Lesson,
                        ShowFiles = true,
                        WebPageURL = model.CourseLessonURL,
                        Files = model.CourseLessonFiles
                    };
                    viewModel.AdditionalButtonText = ResourceStrings.PollPopupPage_Complete;
                    // The Complete button appears only for lessons not yet marked completed.
                    if (!model.IsCompleted)
                    {
                        viewModel.HasAdditionalButton = true;
                        viewModel.AdditionalButtonCommand = new Command(async () =>
                        {
                            using (UserDialogs.Instance.Loading(ResourceStrings.Saving))
                            {
                                // A null response or a false Content counts as failure, which
                                // leaves the button visible and the lesson unchanged.
                                if ((await ServiceHelper.GetService<IClassCourseService>().CompleteClassCourseLesson(model.ID))?.Content == true)
                                {
                                    viewModel.HasAdditionalButton = false;
                                    model.IsCompleted = true;
                                    await VerifyLesson(model.ID);
                                }
                            }
                        });
                    }
                    await PopupPageNavigation.NavigateAsync<WebViewPopupPage>(new WebViewPopupPage(viewModel));
                }
            }
            else if (model.CourseLessonURL != null || (model.CourseLessonFiles != null && model.CourseLessonFiles.Any()))
            {
                UserDialogs.Instance.Toast(ResourceStrings.ThisCourseShouldBePassedLessonByLesson, TimeSpan.FromSeconds(Session.USERDIALOGS_TOAST_DURATION));
            }
        }

        /// <summary>
        /// Can only set IsOverallCompleted to true, never clear it. Any exception from the status
        /// call is swallowed, so a failed check leaves the item as it was.
        /// </summary>
        async System.Threading.Tasks.Task VerifyLesson(int id)
        {
            try
            {
                var isCompleted = (await ServiceHelper.GetService<IClassCourseService>().GetClassCourseLessonStatus(id))?.Content == true;
                if (isCompleted)
                {
                    var item = Items.FirstOrDefault(x => x.ID == id);
                    if (item != null)
                    {
                        item.IsOverallCompleted = true;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Needs _PupilClassCourseData to be loaded. For example, in a consecutive course with
        /// lessons A, B and C where only A is overall complete: A is allowed because it is at index
        /// 0, B is allowed because A is done, and C is refused. An item not in Items gets index -1
        /// and is refused.
        /// </summary>
        Boolean IsLessonEditable(PupilCourseLessonModel item)
        {
            if(!_PupilClassCourseData.IsConsecutive)
            {
                return true;
            }

            if (item != null)
            {
                var index = Items.IndexOf(item);
                if (index == 0 || (index>0 && Items[index - 1].IsOverallCompleted))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
