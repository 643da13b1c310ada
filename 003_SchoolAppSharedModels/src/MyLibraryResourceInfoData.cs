/*
 * Wraps the list of library resources that carry take dates.
 */
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class MyLibraryResourceInfoData
    {
        public List<MyLibraryResourceInfoModel> LibraryResourceInfoList { get; set; }
    }
}
