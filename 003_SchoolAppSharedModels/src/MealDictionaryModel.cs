/*
 * Meal details: a photo, ingredients with allergen flags, weight and caloric value as strings, and
 * nutrients.
 */
using SchoolApp.Shared.Helpers;
using System;
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class MealDictionaryModel
    {
        public FileStorageModel Photo { get; set; }
        public List<IngredientModel> Ingredients { get; set; }
        public string WeightValue { get; set; }
        public string CaloricValue { get; set; }
        public string Nutrients { get; set; }

        /// <summary>
        /// Obsolete int forms of weight and calories, so any use draws a warning; WeightValue and
        /// CaloricValue are the fields that are not obsolete.
        /// </summary>
        [Obsolete("22/09/2021")]
        public int? Weight { get; set; }
        [Obsolete("22/09/2021")]
        public int? Caloric { get; set; }
    }
}
