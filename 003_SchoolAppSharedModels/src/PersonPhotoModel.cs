/*
 * Pairs an ID with a read-only stored photo file.
 */
using SchoolApp.Shared.Helpers;

namespace SchoolApp.Shared.Models
{
    public class PersonPhotoModel
    {
        public int ID { get; set; }
        public FileStorageReadonlyModel Photo { get; set; }
    }
}
