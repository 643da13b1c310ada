using SchoolApp.Shared.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    /// <summary>
    /// All parents and the notifications for parents.
    /// </summary>
    public interface IParentService
    {
        Task<List<ParentModel>> GetAll();
        Task GetParentNotifications(Action<ParentNotificationModel> resultMethod);
    }
}
