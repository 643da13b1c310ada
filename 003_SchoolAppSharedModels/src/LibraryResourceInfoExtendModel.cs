/*
 * Adds a pupil list and the category, type and tag names as text to the base library model.
 */
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class LibraryResourceInfoExtendModel : LibraryResourceInfoBaseModel
    {
        /// <summary>
        /// Starts as an empty list, while LibraryTags has no initializer and starts null.
        /// </summary>
        public List<ClassPupilListUserModel> ClassPupils { get; set; } = new List<ClassPupilListUserModel>();

        public string LibraryCategory { get; set; }

        public string LibraryResourceType { get; set; }

        public List<string> LibraryTags { get; set; }
    }
}
