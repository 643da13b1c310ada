/*
 * Fetches all classrooms as a list in one async call.
 */
using SchoolApp.Shared.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface IClassRoomService
    {
        Task<List<ClassRoomModel>> GetAll();
    }
}
