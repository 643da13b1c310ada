/*
 * Contract for saving raw bytes under a filename, as a picture or as a file.
 */
namespace SchoolApp.Base.Helpers
{
    public interface IPhotoService
    {
        void SavePicture(string filename, byte[] imageData);
        void SaveFile(string filename, byte[] fileData);
    }
}
