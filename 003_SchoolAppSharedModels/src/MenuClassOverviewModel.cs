/*
 * Nests menu overview data three levels deep: groups, each with named types, and each type listing
 * pupils' full names. The lists are null until assigned.
 */
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class MenuClassOverviewModel
    {
        public List<MenuOverviewGroupModel> Groups { get; set; }
    }

    public class MenuOverviewGroupModel
    {
        public string GroupName { get; set; }
        public List<MenuOverviewTypeModel> Types { get; set; }
    }

    public class MenuOverviewTypeModel
    {
        public string MealGroupTypeName { get; set; }
        public string GroupTypeName { get; set; }
        public List<string> PupilFullNames { get; set; }
    }
}
