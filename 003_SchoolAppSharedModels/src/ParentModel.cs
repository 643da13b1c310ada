/*
 * Describes a parent by ID, full name, code and access flag, with the IDs of linked pupils.
 */
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class ParentModel
    {
        public int ID { get; set; }
        public string FullName { get; set; }
        public List<int> Pupils { get; set; }
        public string Code { get; set; }
        public bool HasAccess { get; set; }
    }
}
