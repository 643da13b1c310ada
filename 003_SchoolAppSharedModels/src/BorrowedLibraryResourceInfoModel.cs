/*
 * Extends the extended library resource info with one extra field, a user's full name.
 */
namespace SchoolApp.Shared.Models
{
    public class BorrowedLibraryResourceInfoModel : LibraryResourceInfoExtendModel
    {
        public string UserFullName { get; set; }
    }
}
