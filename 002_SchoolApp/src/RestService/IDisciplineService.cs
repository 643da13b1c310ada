/*
 * Discipline contract: one DisciplineModel by id, or all of them as a list, each wrapped in
 * ExchangeResult.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface IDisciplineService
    {
        Task<ExchangeResult<DisciplineModel>> Get(int id);

        Task<ExchangeResult<List<DisciplineModel>>> GetAll();
    }
}
