/*
 * Class and room records: a ClassModel's supervisor is optional, since SupervisorID is nullable,
 * and the supervisor's name is held separately; the two room types share one ID-and-name shape.
 */
namespace SchoolApp.Shared.Models
{
    public class ClassModel
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public int Grade { get; set; }

        public int? SupervisorID { get; set; }

        public string SupervisorName { get; set; }
    }

    public class ClassRoomModel
    {
        public int ID { get; set; }

        public string Name { get; set; }
    }
    
    public class ClassRoomSimpleModel
    {
        public int ID { get; set; }

        public string Name { get; set; }
    }
}
