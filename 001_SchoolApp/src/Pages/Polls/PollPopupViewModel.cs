/*
 * Backs a poll popup in which each question model holds answer models that point back to it
 * through Parent. Tapping an answer either toggles it or makes it the only selected answer,
 * depending on the question's HasMultipleAnswers. The answer with AnswerID 0 also opens a text
 * editor, and the typed text is stored on its question. Completing the poll collects the selected
 * answer IDs and the custom text per question into a PollSaveModel, hands it to the callback, then
 * closes the top popup.
 */
using Mopups.Services;
using SchoolApp.Base.Popups;
using SchoolApp.Shared.Models;
using System.Windows.Input;
using Command = Microsoft.Maui.Controls.Command;

namespace SchoolApp.Pages.Polls
{
    public class PollPopupViewModel : Base.ViewModels.PropertyChangedBase
    {
        /// <summary>
        /// Receives the built save model. It is called before the popup closes, and a null callback
        /// is skipped.
        /// </summary>
        public Action<PollSaveModel> ApplyAction { get; private set; }

        public PollPopupViewModel(Action<PollSaveModel> applyAction, List<PollQuestionPopupModel> questions, bool isAnonymous)
        {
            ApplyAction = applyAction;
            
            Questions = questions;
            IsAnonymous = isAnonymous;
        }

        List<PollQuestionPopupModel> _Questions;
        public List<PollQuestionPopupModel> Questions
        {
            get => _Questions;
            set => SetField(ref _Questions, value);
        }

        bool _IsAnonymous;
        public bool IsAnonymous
        {
            get => _IsAnonymous;
            set => SetField(ref _IsAnonymous, value);
        }

        /// <summary>
        /// A new Command is created each time this property is read.
        /// </summary>
        public ICommand CompleteCommand => new Command(OnComplete);
        async void OnComplete()
        {
            // Questions and every question's Answers must be non-null, or Select and Where throw.
            // For example, answers 3 (selected) and 5 (not) with custom text "x" give
            // SelectedAnswers [3] and SelectedCustomText "x". The text is copied whether or not
            // the custom answer is selected.
            var returnModel = new PollSaveModel
            {
                QuestionList = Questions.Select(x => new PollQuestionSaveModel
                {
                    PollQuestionID = x.QuestionID,
                    SelectedAnswers = x.Answers.Where(a => a.IsSelected).Select(a => a.AnswerID).ToList(),
                    SelectedCustomText = x.SelectedCustomText,
                }).ToList(),
            };

            ApplyAction?.Invoke(returnModel);

            // Only pops when a popup is open, so completing with an empty stack closes nothing.
            if (MopupService.Instance.PopupStack.Any())
                await MopupService.Instance.PopAsync();
        }
    }

    /// <summary>
    /// One poll question. HasMultipleAnswers sets how its answers' SelectCommand behaves, and
    /// SelectedCustomText is filled by the text editor that opens for answer ID 0.
    /// </summary>
    public class PollQuestionPopupModel : Base.ViewModels.PropertyChangedBase
    {
        int _QuestionID;
        public int QuestionID
        {
            get => _QuestionID;
            set => SetField(ref _QuestionID, value);
        }

        string _Question;
        public string Question
        {
            get => _Question;
            set => SetField(ref _Question, value);
        }

        string _ImageUrl;
        public string ImageUrl
        {
            get => _ImageUrl;
            set => SetField(ref _ImageUrl, value);
        }

        double _ImageHeight;
        public double ImageHeight
        {
            get => _ImageHeight;
            set => SetField(ref _ImageHeight, value);
        }

        Microsoft.Maui.Controls.LayoutOptions _TextVerticalOptions;
        public Microsoft.Maui.Controls.LayoutOptions TextVerticalOptions
        {
            get => _TextVerticalOptions;
            set => SetField(ref _TextVerticalOptions, value);
        }

        Microsoft.Maui.TextAlignment _VerticalTextAlignment;
        public Microsoft.Maui.TextAlignment VerticalTextAlignment
        {
            get => _VerticalTextAlignment;
            set => SetField(ref _VerticalTextAlignment, value);
        }

        bool _HasMultipleAnswers;
        public bool HasMultipleAnswers
        {
            get => _HasMultipleAnswers;
            set => SetField(ref _HasMultipleAnswers, value);
        }

        bool _HasCustomAnswer;
        public bool HasCustomAnswer
        {
            get => _HasCustomAnswer;
            set => SetField(ref _HasCustomAnswer, value);
        }

        string _SelectedCustomText;
        public string SelectedCustomText
        {
            get => _SelectedCustomText;
            set => SetField(ref _SelectedCustomText, value);
        }

        List<PollQuestionAnswerPopupModel> _Answers;
        public List<PollQuestionAnswerPopupModel> Answers
        {
            get => _Answers;
            set => SetField(ref _Answers, value);
        }


    }

    /// <summary>
    /// One answer. Parent must be set to the question whose Answers contains this entry, because
    /// OnSelect dereferences it.
    /// </summary>
    public class PollQuestionAnswerPopupModel : Base.ViewModels.PropertyChangedBase
    {
        PollQuestionPopupModel _Parent;
        public PollQuestionPopupModel Parent
        {
            get => _Parent;
            set => SetField(ref _Parent, value);
        }

        int _AnswerID;
        public int AnswerID
        {
            get => _AnswerID;
            set => SetField(ref _AnswerID, value);
        }

        string _Answer;
        public string Answer
        {
            get => _Answer; 
            set => SetField( ref _Answer, value);
        }

        string _ImageUrl;
        public string ImageUrl
        {
            get => _ImageUrl;
            set => SetField(ref _ImageUrl, value);
        }

        double _ImageHeight;
        public double ImageHeight
        {
            get => _ImageHeight;
            set => SetField(ref _ImageHeight, value);
        }

        Microsoft.Maui.Controls.LayoutOptions _TextVerticalOptions;
        public Microsoft.Maui.Controls.LayoutOptions TextVerticalOptions
        {
            get => _TextVerticalOptions;
            set => SetField(ref _TextVerticalOptions, value);
        }

        Microsoft.Maui.TextAlignment _VerticalTextAlignment;
        public Microsoft.Maui.TextAlignment VerticalTextAlignment
        {
            get => _VerticalTextAlignment;
            set => SetField(ref _VerticalTextAlignment, value);
        }

        bool _IsSelected;
        public bool IsSelected
        {
            get => _IsSelected;
            set => SetField(ref _IsSelected, value);
        }


        public ICommand SelectCommand => new Command(OnSelect);
        async void OnSelect()
        {
           
            // Multiple-answer questions toggle this answer. Single-answer questions select it and
            // clear every other entry by ID. For example, with answer 2 selected among 1, 2 and 3,
            // tapping 3 leaves only 3 selected. Tapping an already-selected answer in single mode
            // keeps it selected, and entries that share this AnswerID are not cleared.
            if (_Parent.HasMultipleAnswers)
                IsSelected = !IsSelected;
            else
            {
                IsSelected = true;
                _Parent.Answers.Where(x => x.AnswerID != AnswerID).ToList().ForEach(x => x.IsSelected = false);
            }

            // AnswerID 0 marks the custom answer. The editor opens only when it ends up selected
            // and is prefilled with the current custom text. Deselecting it leaves
            // SelectedCustomText unchanged.
            if (IsSelected && AnswerID == 0)
            {
                await PopupPageNavigation.NavigateAsync(new TextEditorPopupPage( new TextEditorViewModel(
                new Action<string>(text =>
                {
                    // Stored on the question so that OnComplete reads it into the save model.
                    Parent.SelectedCustomText = text;
                }), Parent.Question, Resx.ResourceStrings.YourAnswer, Resx.ResourceStrings.PleaseEnterAnswer, Parent.SelectedCustomText, false)));
            }
        }
    }
}
