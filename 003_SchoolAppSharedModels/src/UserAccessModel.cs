/*
 * Pairs an entity ID with a role; both types are marked obsolete.
 */
using System;

namespace SchoolApp.Shared.Models
{
    [Obsolete("1.5")]
    public class UserAccessModel
    {
        public int EntityID { get; set; }

        public Role UserGroupType { get; set; }
    }

    [Obsolete("1.5")]
    public enum Role
    {
        /// <summary>
        /// Zero is the enum default, so UserGroupType stays NotDefined until it is set.
        /// </summary>
        NotDefined = 0,

        SuperAdmin = 1,

        Admin = 2,

        Parent = 3,

        Teacher = 4,

        Administrator = 5,
    }
}
