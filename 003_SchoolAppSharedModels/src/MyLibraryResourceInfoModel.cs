/*
 * Adds a non-nullable take date to the extended library model.
 */
using System;

namespace SchoolApp.Shared.Models
{
    public class MyLibraryResourceInfoModel : LibraryResourceInfoExtendModel
    {
        public DateTime TakeDate { get; set; }
    }
}
