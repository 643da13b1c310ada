/*
 * Lists the polls of the selected pupil with completion icons, opens a question popup on tap and
 * saves the answers through the pupil variants of the poll service calls. A pupil change either
 * clears the list when payment is required or reloads it with filterList, which keeps the fetched
 * PollData. The SelectedItem setter hands the tapped row to selectedItemChanged, which builds
 * popup models from that PollData and stores the poll in selectedPoll. CompletePoll reads that
 * field to build the save request, then updates completion and reloads the list.
 */
using SchoolApp.Base;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Popups;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Pages.Polls;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using System.Collections.ObjectModel;

namespace SchoolApp.ViewModels.Polls
{
    public class PollPupilListViewModel : BasePupilPageModel
    {
        ObservableCollection<Poll> _Items;
        Poll _SelectedItem;
        /// <summary>
        /// Last result of GetPollPupilList; tapped rows are resolved against it, so it has to be
        /// loaded first.
        /// </summary>
        PollData _PollData;
        /// <summary>
        /// Poll shown in the open popup; CompletePoll uses its ID and sets its IsCompleted flag.
        /// </summary>
        PollModel selectedPoll;


        /// <summary>
        /// Restricts fetching to pupil filters; the load and selection methods also require this
        /// filter type.
        /// </summary>
        protected override List<FilterType> FetchTypes => new List<FilterType>() { FilterType.Pupil };
        public ObservableCollection<Poll> Items
        {
            get => _Items;
            set
            {
                _Items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }

        public Poll SelectedItem
        {
            get => _SelectedItem;
            set
            {
                _SelectedItem = value;
                RaisePropertyChanged(nameof(SelectedItem));

                // After handling the tap, the selection is reset to null so the same row can be
                // chosen again; the nested set ends at this check.
                if (SelectedItem != null)
                {
                    selectedItemChanged(SelectedItem);
                    SelectedItem = null;
                }
            }
        }

        public override void Init(object initData)
        {
            // Starts with an empty collection before base initialization.
            Items = new ObservableCollection<Poll>();
            base.Init(initData);
        }

        protected override async Task onPupilChanged(bool initial)
        {
            // Payment required means no polls; the list is cleared on later pupil changes but left
            // alone on the first one.
            if (RequirePayment)
            {
                if (!initial)
                    Items?.Clear();
            }
            else
                await filterList(initial);
        }

        async Task filterList(bool initial)
        {

            if (SelectedFilter.SelectedType == FilterType.Pupil)
            {

                // The service returns data through the callback; null clears the list unless this
                // is the initial load.
                await ServiceHelper.GetService<IPollService>().GetPollPupilList(SelectedFilter.SelectedID, poll =>
                {
                    if (poll != null)
                    {
                        _PollData = poll;
                        // Rows show a checked icon for completed polls and an unchecked one
                        // otherwise.
                        var list = _PollData.PollList.Select(x => new Poll { Id = x.PollID, Name = x.PollName, ImageSource = x.IsCompleted ? "checked_checkbox.png" : "unchecked_checkbox.png" }).ToList();

                        if (Items == null)
                            Items = new ObservableCollection<Poll>(list);
                        else
                        {
                            // Clears and refills the same collection so bindings keep pointing at
                            // it.
                            Items.Clear();
                            foreach (var item in list)
                                Items.Add(item);
                        }

                    }
                    else if (!initial)
                        Items?.Clear();

                    // True for a null or empty list.
                    IsEmpty = Items?.Any() != true;
                });
            }
        }

        async void selectedItemChanged(Poll item)
        {
            if (item != null)
            {
                // Resolves the tapped row to its PollModel by ID.
                var poll = _PollData.PollList.FirstOrDefault(x => x.PollID == item.Id);

                if (poll != null && SelectedFilter.SelectedType == FilterType.Pupil)
                {
                    // Not awaited; the status change is sent only for unreceived polls while
                    // online and authenticated.
                    changePollStatus(poll);

                    selectedPoll = poll;
                    // Counter for the "n/total" prefix, e.g. the first of 4 questions starts with
                    // "1/4 ".
                    int index = 1;

                    // Image height is a fifth of the screen width, e.g. 500 gives 100.
                    int imageSize = App.ScreenWidth / 5;

                    var questionModels = poll.QuestionList.Select(x =>
                    {
                        // Vertical alignment depends on whether the question has an image:
                        // centered without one, top-aligned with one.
                        var qModel = new PollQuestionPopupModel { QuestionID = x.QuestionID, Question = $"{index++}/{poll.QuestionList.Count} {x.Question}", ImageUrl = x.ImageUrl, SelectedCustomText = x.SelectedCustomText, HasCustomAnswer = x.HasCustomAnswer, ImageHeight = imageSize, TextVerticalOptions = string.IsNullOrEmpty(x.ImageUrl) ? LayoutOptions.Center : LayoutOptions.Start, VerticalTextAlignment = string.IsNullOrEmpty(x.ImageUrl) ? TextAlignment.Center : TextAlignment.Start, HasMultipleAnswers = x.HasMultipleAnswers };

                        // An answer starts selected when its ID is in the question's
                        // SelectedAnswers.
                        qModel.Answers = x.AnswerList.Select(a => new PollQuestionAnswerPopupModel { Parent = qModel, Answer = a.Answer, ImageUrl = a.ImageUrl, AnswerID = a.AnswerID, IsSelected = x.SelectedAnswers.Contains(a.AnswerID), ImageHeight = imageSize, TextVerticalOptions = string.IsNullOrEmpty(x.ImageUrl) ? LayoutOptions.Center : LayoutOptions.Start, VerticalTextAlignment = string.IsNullOrEmpty(x.ImageUrl) ? TextAlignment.Center : TextAlignment.Start }).ToList();

                        // Adds the free-text option with AnswerID 0, selected if custom text
                        // exists.
                        if (x.HasCustomAnswer)
                            qModel.Answers.Add(new PollQuestionAnswerPopupModel { Parent = qModel, Answer = Resx.ResourceStrings.YourOption, TextVerticalOptions = LayoutOptions.Center, VerticalTextAlignment = TextAlignment.Center, AnswerID = 0, IsSelected = !string.IsNullOrEmpty(x.SelectedCustomText) });

                        return qModel;

                    }).ToList();

                    // The popup calls CompletePoll to save; IsAnonymous comes from the poll.
                    await PopupPageNavigation.NavigateAsync(new PollPopupPage(new PollPopupViewModel(CompletePoll, questionModels, selectedPoll.IsAnonymous)));

                }
            }

        }

        async void CompletePoll(PollSaveModel saveModel)
        {
            if (selectedPoll != null)
            {
                // The busy state covers both the save and the list reload.
                using (new BusyHelper(this, Resx.ResourceStrings.View_Loading))
                {
                    saveModel.PollID = selectedPoll.PollID;
                    // The pupil ID comes from the current filter at save time.
                    saveModel.PupiID = SelectedFilter.SelectedID;
                    var result = await ServiceHelper.GetService<IPollService>().SavePollPupil(saveModel);

                    if (result?.Content == true)
                    {
                        // Complete when every question has an answer or custom text; a poll
                        // without questions counts as complete.
                        selectedPoll.IsCompleted = selectedPoll.QuestionList.All(x => x.SelectedAnswers.Any() || !string.IsNullOrEmpty(x.SelectedCustomText));
                        // Reloads the list, then refreshes notification counts.
                        await filterList(false);
                        ServiceHelper.GetService<ISession>().UpdateNotificationNumbers();
                    }
                }
            }
        }

        async void changePollStatus(PollModel poll)
        {
            if (!poll.IsReceived && SyncManager.Instance.IsOnlineAndAuthenticated)
                await ServiceHelper.GetService<IPollService>().ChangeStatus(poll.PollID);
        }
    }
}
