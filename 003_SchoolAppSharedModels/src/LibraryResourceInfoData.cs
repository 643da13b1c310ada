/*
 * Bundles library resources with three ID-and-name lists for categories, resource types and tags,
 * which pair with the ID fields on each resource.
 */
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class LibraryResourceInfoData
    {
        public List<LibraryResourceInfoModel> LibraryResourceInfoList { get; set; }
        public List<SimpleModel> LibraryCategoryList { get; set; }
        public List<SimpleModel> LibraryResourceTypeList { get; set; }
        public List<SimpleModel> LibraryTagList { get; set; }
    }
}
