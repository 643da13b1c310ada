using SchoolApp.Shared.Models;
using SchoolApp.Base.RestService;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    /// <summary>
    /// Initialize reports success as a bool inside ExchangeResult, so check both the exchange and
    /// the value.
    /// </summary>
    public interface IGeneralService
    {
        /// <summary>
        /// Do basic initializations before application turns on.
        /// </summary>
        /// <returns>True - if everything is OK, False - when basic initialization fail.</returns>
        Task<ExchangeResult<bool>> Initialize();

        /// <summary>
        /// General info session(build version).
        /// </summary>
        /// <returns>General info from database.</returns>
        Task<ExchangeResult<GeneralInfoModel>> GetGeneralInfo();

        /// <summary>
        /// Unlike Initialize, this returns a model rather than a success flag.
        /// </summary>
        Task<ExchangeResult<MainListInfoModel>> GetMainListInfo();
    }
}
