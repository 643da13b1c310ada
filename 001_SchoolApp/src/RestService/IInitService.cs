/*
 * Initializes the app, reporting the outcome as a bool.
 */
using SchoolApp.Shared.Models;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface IInitService
    {
        Task<bool> InitializeApp();
    }
}
