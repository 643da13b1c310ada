/*
 * Pairs a photo's file path with the image stream given to callbacks.
 */
using System.IO;

namespace SchoolApp.Base.MediaHandlers.Photo
{
    public class PhotoModel
    {
        public string Path { get; set; }
        public Stream File { get; set; }
    }
}
