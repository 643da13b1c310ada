/*
 * Wraps the list of meal catalog entries.
 */
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class MealCatalogData
    {
        public List<MealCatalogModel> Meals { get; set; }
    }
}
