using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    /// <summary>
    /// Pairs a meal group with a list of meal group types.
    /// </summary>
    public class MealGroupEditModel
    {
        public MealGroupModel MealGroupModel { get; set; }
        public List<MealGroupTypeModel> Types { get; set; }
    }
}
