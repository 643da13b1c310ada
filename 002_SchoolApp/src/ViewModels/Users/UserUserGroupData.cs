/*
 * Pairs one user with a list of user groups in a single object.
 */
using SchoolApp.Models;
using System.Collections.Generic;

namespace SchoolApp.ViewModels.Users
{
    public class UserUserGroupData
    {
        public User User { get; set; }
        public List<UserGroup> UserGroups { get; set; }
    }
}
