/*
 * Discipline record whose Teachers list holds integer IDs, not teacher objects.
 */
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class DisciplineModel
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public List<int> Teachers { get; set; }
    }
}
