/*
 * Pupil contract: one pupil by id, or lists of pupils.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface IPupilService
    {
        Task<ExchangeResult<PupilModel>> Get(int id);

        /// <summary>
        /// classId is nullable; GetAllByClass instead takes an includeAllPupil flag.
        /// </summary>
        Task<ExchangeResult<List<PupilModel>>> GetAll(int? classId);

        Task<ExchangeResult<List<ClassPupilModel>>> GetAllByClass(bool includeAllPupil);
    }
}
