/*
 * One catalog meal, with ingredients, allergens, weight, caloric value and nutrients all held as
 * plain strings, plus a photo file.
 */
using SchoolApp.Shared.Helpers;

namespace SchoolApp.Shared.Models
{
    public class MealCatalogModel
    {
        public string Name { get; set; }
        public string Ingredients { get; set; }
        public string Allergens { get; set; }
        public string Weight { get; set; }
        public string Caloric { get; set; }
        public string Nutrients { get; set; }

        public FileStorageModel Photo { get; set; }
    }
}
