/*
 * Adds the category, type and tag IDs and four stock counts to the base library model.
 */
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class LibraryResourceInfoModel : LibraryResourceInfoBaseModel
    {
        /// <summary>
        /// The category ID is nullable and may be absent; the type ID is a plain int and is zero if
        /// unset.
        /// </summary>
        public int? LibraryCategoryID { get; set; }
        public int LibraryResourceTypeID { get; set; }
        public List<int> LibraryTagIDs { get; set; }

        public int Count { get; set; }
        public int AvailableCount { get; set; }
        public int BorrowedCount { get; set; }
        public int AwaitingConfirmationCount { get; set; }
    }
}
