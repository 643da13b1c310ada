/*
 * Shows the teacher's polls as a list marked with a checked or unchecked image, and runs a poll in
 * a popup when one is tapped. Each time the view appears, filterList fetches the polls from
 * IPollService, keeps the raw PollData and rebuilds Items in place. Selecting an item looks up its
 * PollModel, reports it as received, builds the question and answer popup models and opens
 * PollPopupPage with CompletePoll as the callback. CompletePoll saves the answers, marks the poll
 * completed locally, reloads the list and refreshes the notification counts, while selectedPoll
 * carries the poll from selection to completion.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Popups;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Pages.Polls;
using SchoolApp.RestService;
using SchoolApp.Resx;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using Microsoft.Maui.Controls;

namespace SchoolApp.ViewModels.Polls
{
    public class PollTeacherListViewModel : BasePageModel
    {
        #region  Fields       
        private ObservableCollection<Poll> _Items;
        private Poll _SelectedItem;
        /// <summary>
        /// Last data returned by the service; a selection looks up the full poll details here by
        /// id.
        /// </summary>
        private PollData _PollData;
        /// <summary>
        /// Poll opened in the popup; CompletePoll reads its id and questions.
        /// </summary>
        private PollModel selectedPoll;
        #endregion

        #region Property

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
                // Handles the tap and then clears the selection, so the same poll can be tapped
                // again; setting it to null re-enters this setter but skips the handling.
                if (SelectedItem != null)
                {
                    selectedItemChanged(SelectedItem);
                    SelectedItem = null;
                }                
            }
        }
        #endregion       
        

        #region Methods     

        public override void Init(object initData = null)
        {
            // Items is non-null from the start; filterList later fills this same instance.
            Items = new ObservableCollection<Poll>();        
            base.Init(initData);
        }

        public override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // The list is fetched again on every appearance, and the busy indicator covers the
            // whole reload.
            using (new BusyHelper(this, ResourceStrings.View_Loading))
            {
                await filterList();
            }
        }
               
        private async Task filterList()
        {
            var service = ServiceHelper.GetService<IPollService>();
            // The service returns its result through this callback; when the result or its list is
            // null, Items and IsEmpty stay unchanged.
            await service.GetPollTeacherList((poll) =>
            {
                if (poll?.PollList != null)
                {
                    _PollData = poll;
                    // Maps each PollModel to a list row, with IsCompleted choosing the checked or
                    // unchecked image.
                    var list = _PollData.PollList.Select(x => new Poll
                    {
                        Id = x.PollID,
                        Name = x.PollName,
                        ImageSource = x.IsCompleted ? ImageSource.FromFile("checked_checkbox.png") : ImageSource.FromFile("unchecked_checkbox.png")
                    }).ToList();

                    if (Items == null)
                        Items = new ObservableCollection<Poll>(list);
                    else
                    {
                        // Refills the existing collection rather than replacing it, so the bound
                        // instance stays the same.
                        Items.Clear();
                        foreach (var item in list)
                        {
                            Items.Add(item);
                        }
                    }
                    IsEmpty = !(Items?.Any() ?? false);
                }
                return;
            });
        }

        private async void selectedItemChanged(Poll item)
        {
            if (item != null)
            {
                // Looks the poll up by id; when none matches, nothing is opened.
                var poll = _PollData.PollList.FirstOrDefault(x => x.PollID == item.Id);
                if (poll != null)
                {
                    // Not awaited, so the received-status call runs alongside building and opening
                    // the popup.
                    changePollStatus(poll);
                    selectedPoll = poll;
                    // The counter is captured by the Select lambda and ToList runs it at once in
                    // list order; with 3 questions the texts start "1/3", "2/3" and "3/3".
                    int index = 1;
                    // A fifth of the screen width, used as the image height for both questions and
                    // answers.
                    var imageSize = App.ScreenWidth / 5; 

                    var qList = selectedPoll.QuestionList.Select(x =>
                    {
                        var qModel = new PollQuestionPopupModel
                        {
                            QuestionID = x.QuestionID,
                            Question = $"{index++}/{selectedPoll.QuestionList.Count} {x.Question}",
                            ImageUrl = x.ImageUrl,
                            HasCustomAnswer = x.HasCustomAnswer,
                            SelectedCustomText = x.SelectedCustomText,
                            ImageHeight = imageSize,
                            TextVerticalOptions = string.IsNullOrEmpty(x.ImageUrl) ? LayoutOptions.Center : LayoutOptions.Start,
                            VerticalTextAlignment = string.IsNullOrEmpty(x.ImageUrl) ? Microsoft.Maui.TextAlignment.Center : Microsoft.Maui.TextAlignment.Start,
                            HasMultipleAnswers = x.HasMultipleAnswers
                        };

                        qModel.Answers = x.AnswerList.Select(a => new PollQuestionAnswerPopupModel
                        {
                            Parent = qModel,
                            Answer = a.Answer,
                            ImageUrl = a.ImageUrl,
                            AnswerID = a.AnswerID,
                            IsSelected = x.SelectedAnswers.Contains(a.AnswerID),
                            ImageHeight = imageSize,
                            TextVerticalOptions = string.IsNullOrEmpty(x.ImageUrl) ? LayoutOptions.Center : LayoutOptions.Start,
                            VerticalTextAlignment = string.IsNullOrEmpty(x.ImageUrl) ? Microsoft.Maui.TextAlignment.Center : Microsoft.Maui.TextAlignment.Start,
                            
                        }).ToList();
                        // Questions that allow a custom answer get an extra option with AnswerID
                        // 0, shown as selected when custom text was saved before.
                        if (x.HasCustomAnswer)
                        {
                            qModel.Answers.Add(new PollQuestionAnswerPopupModel
                            {
                                Parent = qModel,
                                Answer = ResourceStrings.YourOption,
                                TextVerticalOptions = LayoutOptions.Center,
                                VerticalTextAlignment = Microsoft.Maui.TextAlignment.Center,
                                AnswerID = 0,
                                IsSelected = !string.IsNullOrEmpty(x.SelectedCustomText)
                            });
                        }
                        return qModel;
                    }).ToList();

                    // The popup calls CompletePoll with the user's answers.
                    await PopupPageNavigation.NavigateAsync(new PollPopupPage(new PollPopupViewModel(CompletePoll, qList, selectedPoll.IsAnonymous)));
                }
            }
        }

        private async void CompletePoll(PollSaveModel saveModel)
        {
            if (selectedPoll != null)
            {
                using (new BusyHelper(this, ResourceStrings.View_Loading))
                {
                    // The poll id comes from the poll that was opened, set before saving.
                    saveModel.PollID = selectedPoll.PollID;
                    var service = ServiceHelper.GetService<IPollService>();
                    await service.SavePollTeacher(saveModel);

                    // The poll counts as completed only when every question has a selected answer
                    // or non-empty custom text; with two questions where one has neither,
                    // IsCompleted is false.
                    selectedPoll.IsCompleted = selectedPoll.QuestionList.All(x => x.SelectedAnswers.Any() || !string.IsNullOrEmpty(x.SelectedCustomText));

                    // Reloads the list from the service after the save.
                    await filterList();

                    (ServiceHelper.GetService<Base.Session.ISession>()).UpdateNotificationNumbers(false, Base.RestService.ConnectionMissingAction.InternetConnectionPage, false);
                }
            }
        }

        private async void changePollStatus(PollModel poll)
        {
            // Only polls not yet received are reported, and only while SyncManager reports being
            // online and authenticated.
            if (!poll.IsReceived && SyncManager.Instance.IsOnlineAndAuthenticated)
            {
                var service = ServiceHelper.GetService<IPollService>();
                await service.ChangeStatus(poll.PollID);
            }
        }
     
        #endregion
    }
}
