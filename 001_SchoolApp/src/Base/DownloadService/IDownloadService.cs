using System.Threading.Tasks;
using SchoolApp.Models;

namespace SchoolApp.Base.DownloadService
{
    /// <summary>
    /// Downloads a stored file to the device, reporting progress and status on the model.
    /// </summary>
    public interface IDownloadService
    {
        Task DownloadFile(ExtendedFileStorageModel model);
    }
}
