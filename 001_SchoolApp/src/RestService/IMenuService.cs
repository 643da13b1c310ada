/*
 * Delivers a class's menu overview for one day through a callback.
 */
using SchoolApp.Shared.Models;
using System;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface IMenuService
    {
        Task GetMenuClassOverviewByDay(int classId, DateTime date, Action<MenuClassOverviewModel> resultMethod);
    }
}
