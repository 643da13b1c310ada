/*
 * Uploads, locates and deletes JPEG images in Firebase Storage. Every method builds the same path,
 * SchoolId/type/id/name.jpg, from the SchoolHelper settings. Each method catches any exception:
 * the two string-returning methods then give null, and DeleteImage simply returns.
 */
using Firebase.Storage;
using System;
using System.IO;
using System.Threading.Tasks;

namespace SchoolApp.Base.Helpers
{
    public class StoreImagesHelper
    {
        public async Task<string> StoreImage(Stream imageStream, StoreImageType type, string id, string name)
        {
            try
            {
                // With SchoolId 2, id "15" and name "a", the object goes to 2/<type>/15/a.jpg, and
                // ".jpg" is appended whatever the stream holds.
                return await new FirebaseStorage(SchoolHelper.FirebaseStorageURL).Child(SchoolHelper.SchoolId.ToString()).Child(type.ToString()).Child(id).Child(name + ".jpg").PutAsync(imageStream);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<string> GetImageURL(StoreImageType type, string id, string name)
        {
            try
            {
                return await new FirebaseStorage(SchoolHelper.FirebaseStorageURL).Child(SchoolHelper.SchoolId.ToString()).Child(type.ToString()).Child(id).Child(name + ".jpg").GetDownloadUrlAsync();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task DeleteImage(StoreImageType type, string id, string name)
        {
            try
            {
                await new FirebaseStorage(SchoolHelper.FirebaseStorageURL).Child(SchoolHelper.SchoolId.ToString()).Child(type.ToString()).Child(id).Child(name + ".jpg").DeleteAsync();
            }
            catch (Exception)
            {

            }
        }
    }   
}
