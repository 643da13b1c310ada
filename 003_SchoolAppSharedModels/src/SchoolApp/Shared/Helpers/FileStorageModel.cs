/*
 * Describes a stored file by id, name, URLs, kind and content type. Helpers derive a preview-first
 * copy, a two-URL read-only view, an image test and a JSON string. FileStorageType lists the file
 * kinds, with Image as another name for Photo.
 */
using Newtonsoft.Json;
using System;
using System.IO;

namespace SchoolApp.Shared.Helpers
{
    public class FileStorageModel
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string StorageURL { get; set; }
        public FileStorageType FileType { get; set; }
        public string ContentType { get; set; }
        public string PreviewStorageURL { get; set; }

        /// <summary>
        /// Returns a new copy whose StorageURL is the preview URL when one exists: preview "p" and
        /// storage "s" give "p", and a null preview keeps "s". PreviewStorageURL is copied
        /// unchanged.
        /// </summary>
        public FileStorageModel WithoutPlaceholder()
        {
            var originalModel = this;
            if (originalModel == null)
                return null;
            else
            {
                return new FileStorageModel
                {
                    ContentType = originalModel.ContentType,
                    FileType = originalModel.FileType,
                    ID = originalModel.ID,
                    Name = originalModel.Name,
                    PreviewStorageURL = originalModel.PreviewStorageURL,
                    StorageURL = originalModel.PreviewStorageURL ?? originalModel.StorageURL
                };
            }
        }

        /// <summary>
        /// Copies only the two URLs; the other fields are left behind.
        /// </summary>
        public FileStorageReadonlyModel ToReadonlyModel()
        {
            return new FileStorageReadonlyModel
            {
                PreviewStorageURL = this.PreviewStorageURL,
                StorageURL = this.StorageURL
            };
       }
    }

    public class FileStorageReadonlyModel
    {
        public string StorageURL { get; set; }
        public string PreviewStorageURL { get; set; }
    }

    public static class FileStorageModelExtensions
    {
        /// <summary>
        /// True if either test passes; a null or empty ContentType alone makes it true, whatever
        /// the name.
        /// </summary>
        public static bool IsImage(this FileStorageModel model)
        {
            return IsImageByContentType(model.ContentType)
                || IsImageByFileName(model.Name);
        }

        private static bool IsImageByContentType(this string contentType)
        {
            if (String.IsNullOrEmpty(contentType))
                return true;
            // Compared case-insensitively against six image types, so "IMAGE/PNG" matches.
            if (!String.Equals(contentType, "image/jpg", StringComparison.OrdinalIgnoreCase) &&
              !String.Equals(contentType, "image/jpeg", StringComparison.OrdinalIgnoreCase) &&
              !String.Equals(contentType, "image/pjpeg", StringComparison.OrdinalIgnoreCase) &&
              !String.Equals(contentType, "image/gif", StringComparison.OrdinalIgnoreCase) &&
              !String.Equals(contentType, "image/x-png", StringComparison.OrdinalIgnoreCase) &&
              !String.Equals(contentType, "image/png", StringComparison.OrdinalIgnoreCase))
                return false;
            else
                return true;
        }

        /// <summary>
        /// Only .jpg, .jpeg, .gif and .png count; a name with no extension gives an empty string
        /// and false.
        /// </summary>
        private static bool IsImageByFileName(this string fileName)
        {
            var extension = Path.GetExtension(fileName).ToLower();

            if (!String.Equals(extension, ".jpg", StringComparison.OrdinalIgnoreCase) &&
                !String.Equals(extension, ".jpeg", StringComparison.OrdinalIgnoreCase) &&
                !String.Equals(extension, ".gif", StringComparison.OrdinalIgnoreCase) &&                
                !String.Equals(extension, ".png", StringComparison.OrdinalIgnoreCase))
                return false;
            else 
                return true;
        }
        
        /// <summary>
        /// Uses Json.NET's default settings, not the ones from JSONSerializerHelper.
        /// </summary>
        public static string Serialize(this FileStorageModel model)
        {
            return JsonConvert.SerializeObject(model);
        }
    }

    public enum FileStorageType
    {
        Default = 0,
        Photo = 1,
        Video = 2,
        File =3,
        InDB = 4,
        InFS = 5,
        News = 6,
        /// <summary>
        /// Image shares value 1 with Photo, so both names parse to the same member.
        /// </summary>
        Image = Photo
    }
}
