/*
 * Delivers the school's book list through a callback instead of a return value.
 */
using SchoolApp.Shared.Models;
using System;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface IElectronicLibraryService
    {
        Task GetSchoolBookList(Action<SchoolBookData> resultMethod);
    }
}
