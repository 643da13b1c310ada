/*
 * Class data by id, the full list, or GetTeacherClasses, which takes no teacher id; each result is
 * wrapped in ExchangeResult.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface IClassService
    {
        Task<ExchangeResult<ClassModel>> Get(int id);

        Task<ExchangeResult<List<ClassModel>>> GetAll();

        Task<ExchangeResult<List<ClassModel>>> GetTeacherClasses();
    }
}
