/*
 * Fetches every class, or only the teacher's classes.
 */
using SchoolApp.Shared.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface IClassService
    {
        Task<List<ClassModel>> GetAll();
        Task<List<ClassModel>> GetTeacherClasses();
    }
}
