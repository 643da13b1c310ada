/*
 * Delivers the school list through a callback, and awaits school or app data by ID; fromCache
 * defaults to true for both data calls.
 */
using SchoolApp.Shared.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface IAppService
    {
        Task GetSchools(Action<List<SchoolModel>> resultMethod);
        Task<SchoolDataModel> GetSchoolData(int schoolID, bool fromCache = true);
        Task<SchoolDataModel> GetAppData(int appID, int schoolID, bool fromCache = true);
    }
}
