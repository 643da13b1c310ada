/*
 * Holds a list of borrowed library resource entries, each adding a user's full name.
 */
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class BorrowedLibraryResourceInfoData
    {
        public List<BorrowedLibraryResourceInfoModel> LibraryResourceInfoList { get; set; }
    }
}
