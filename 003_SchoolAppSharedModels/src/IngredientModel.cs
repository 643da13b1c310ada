/*
 * An ingredient's name with a flag marking whether it is an allergen.
 */
namespace SchoolApp.Shared.Models
{
    public class IngredientModel
    {
        public string Name { get; set; }
        public bool IsAllergen { get; set; }
    }
}
