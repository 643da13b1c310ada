/*
 * Declares user task reads that deliver their data through callbacks, plus adding a comment and
 * changing a status for a user ID. Both changes return an ExchangeResult<bool>.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;

namespace SchoolApp.RestService
{
    public interface IUserTaskService
    {
        Task GetUserTaskPersonList(Action<UserTaskPersonListModel> resultMethod);

        Task GetUserTaskList(string userID, Action<UserTaskListModel> resultMethod);

        Task<ExchangeResult<bool>> AddComment(string userID, string userFullName, UserTaskAddCommentModel model);

        Task<ExchangeResult<bool>> ChangeStatus(string userID, UserTaskChangeStatusModel model);
    }
}
