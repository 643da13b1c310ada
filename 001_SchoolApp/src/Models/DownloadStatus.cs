/*
 * Download states: none, queued, stopped, downloading and downloaded.
 */
namespace SchoolApp.Models
{
    public enum DownloadStatus { None, InQueue, Stopped, Downloading, Downloaded }
}
