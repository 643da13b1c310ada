/*
 * Parent contract: one ParentModel by id, or all of them as a list, each wrapped in
 * ExchangeResult.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface IParentService
    {
        Task<ExchangeResult<ParentModel>> Get(int id);

        Task<ExchangeResult<List<ParentModel>>> GetAll();
    }
}
