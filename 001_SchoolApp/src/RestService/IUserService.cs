/*
 * Declares calls for user data, notifications, loyalty points, linked users and user updates.
 * GetUserData returns its model directly. The notification and loyalty reads pass their data to
 * callbacks, and the rest return an ExchangeResult.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;

namespace SchoolApp.RestService
{
    public interface IUserService
    {
        Task<UserModel> GetUserData(int appId, string userId);

        Task GetNotificationMessages(Action<List<NotificationMessageModel>> resultMethod);

        Task GetAdditionalNotificationMessages(int lastID, Action<List<NotificationMessageModel>> resultMethod);

        Task GetUserLoyaltyPoints(Action<UserLoyaltyModel> resultMethod);

        Task<ExchangeResult<ConnectUsersModel>> GetConnectUsers();

        Task<ExchangeResult<ResultModel>> ConnectUser(string code);

        Task<ExchangeResult<bool>> UpdateUser(UserUpdateModel model);

        Task<ExchangeResult<bool>> UpdateUserPhoto(UserPhotoUpdateModel model);
    }
}
