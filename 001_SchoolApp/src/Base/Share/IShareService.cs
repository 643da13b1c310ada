/*
 * Async contract for sharing a titled message together with a file path.
 */
using System.Threading.Tasks;

namespace SchoolApp.Base.Share
{
    public interface IShareService
    {
        Task Share(string title, string message, string filePath);
    }
}
