/*
 * Models a poll coming in and the answers going back. PollData wraps polls, each poll holds
 * questions, and each question holds its answer options. A question also keeps the current choice
 * in SelectedAnswers and SelectedCustomText. PollSaveModel returns the poll ID, a pupil ID and,
 * for each question, the selected answer numbers and custom text.
 */
using System.Collections.Generic;
using System;

namespace SchoolApp.Shared.Models
{
    public class PollData
    {
        public List<PollModel> PollList { get; set; }
    }

    public class PollModel
    {
        public int PollID { get; set; }
        public string PollName { get; set; }
        public DateTime CreatedDate { get; set; }
        public List<PollQuestionModel> QuestionList { get; set; }
        public bool IsCompleted { get; set; }
        public bool IsReceived { get; set; }
        public bool IsRequired { get; set; }
        public bool IsAnonymous { get; set; }
    }

    public class PollQuestionModel
    {
        public int QuestionID { get; set; }
        public string Question { get; set; }
        public string ImageUrl { get; set; }
        public bool HasMultipleAnswers { get; set; }
        public bool HasCustomAnswer { get; set; }
        public List<PollAnswerModel> AnswerList { get; set; }

        public List<int> SelectedAnswers { get; set; }
        public string SelectedCustomText { get; set; }

        /// <summary>
        /// Starts SelectedAnswers as an empty list, so a newly built question can take choices
        /// without a null check. The public setter can still replace it with null.
        /// </summary>
        public PollQuestionModel()
        {
            SelectedAnswers = new List<int>();
        }
    }

    public class PollAnswerModel
    {
        public int AnswerID { get; set; }
        public string Answer { get; set; }
        public string ImageUrl { get; set; }
    }

    public class PollSaveModel
    {
        public int PollID { get; set; }
        public int PupiID { get; set; }
        public List<PollQuestionSaveModel> QuestionList { get; set; }
    }

    public class PollQuestionSaveModel
    {
        public int PollQuestionID { get; set; }
        public List<int> SelectedAnswers { get; set; }
        public string SelectedCustomText { get; set; }
    }
}
