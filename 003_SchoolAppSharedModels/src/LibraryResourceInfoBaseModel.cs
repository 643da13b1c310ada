/*
 * Base fields shared by the library resource models: ID, descriptive text, an optional year and
 * page count, a cover file, a status and return details.
 */
using SchoolApp.Shared.Helpers;
using System;

namespace SchoolApp.Shared.Models
{
    public class LibraryResourceInfoBaseModel
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Author { get; set; }
        public string Description { get; set; }
        public string Edition { get; set; }
        public string Position { get; set; }
        /// <summary>
        /// Both are nullable, so a missing year or page count stays null instead of becoming zero.
        /// </summary>
        public int? Year { get; set; }
        public int? PagesNumber { get; set; }

        public FileStorageModel Cover { get; set; }

        public LibraryResourceStatus Status { get; set; }
        public DateTime? ReturnDate { get; set; }
        public bool HaveToReturn { get; set; }
    }
}
