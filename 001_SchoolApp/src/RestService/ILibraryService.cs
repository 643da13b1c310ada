/*
 * Library calls: the three resource lists come through callbacks, while resource details and the
 * take, return and confirm actions return ExchangeResult tasks.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using System;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface ILibraryService
    {
        Task GetLibrary(Action<LibraryResourceInfoData> resultMethod);
        Task GetMyLibrary(Action<MyLibraryResourceInfoData> resultMethod);
        Task GetBorrowedLibrary(Action<BorrowedLibraryResourceInfoData> resultMethod);
        Task<ExchangeResult<LibraryResourceInfoExtendModel>> GetLibraryResourceInfo(int libraryResourceID);
        /// <summary>
        /// Take and return name both the resource id and a user ID string; confirm takes only the
        /// id.
        /// </summary>
        Task<ExchangeResult<ResultModel>> TakeLibraryResource(int id, string userID);
        Task<ExchangeResult<ResultModel>> ReturnLibraryResource(int id, string userID);
        Task<ExchangeResult<ResultModel>> ConfirmLibraryResource(int id);
    }
}
