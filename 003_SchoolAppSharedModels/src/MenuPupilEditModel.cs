/*
 * One menu entry as a pupil edits it: IDs, name, date, selection and readonly flags, amount, an
 * optional price and meal details.
 */
using System;

namespace SchoolApp.Shared.Models
{
    public class MenuPupilEditModel
    {
        public int MenuGroupID { get; set; }
        public int MenuGroupTypeID { get; set; }
        public int MenuGroupTimeID { get; set; }

        public string Name { get; set; }
        public DateTime Date { get; set; }
        public bool IsSelected { get; set; }
        public int Amount { get; set; }
        /// <summary>
        /// Nullable, so an entry can carry no price at all.
        /// </summary>
        public decimal? Price { get; set; }
        public bool IsReadonly { get; set; }

        public MealDictionaryModel MealDictionary { get; set; }
    }
}
