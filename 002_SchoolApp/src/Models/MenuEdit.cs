/*
 * Carries three meal-related ids together with a name and a date; MenuPupilEdit derives from it
 * and adds two flags.
 */
using SchoolApp.Shared.Models;
using System;

namespace SchoolApp.Models
{
    public class MenuEdit: Base.ViewModels.BaseEntityModel
    {
        /// <summary>
        /// The three ids are non-nullable ints with no check, so an unset id reads as zero.
        /// </summary>
        private int _MealGroupTypeId;
        public int MealGroupTypeId { get { return _MealGroupTypeId; } set { SetField(ref _MealGroupTypeId, value); } }

        private int _MealGroupId;
        public int MealGroupId { get { return _MealGroupId; } set { SetField(ref _MealGroupId, value); } }

        private int _MealGroupTimeId;
        public int MealGroupTimeId { get { return _MealGroupTimeId; } set { SetField(ref _MealGroupTimeId, value); } }

        /// <summary>
        /// The setter lets SetField take the caller's name, so the notification carries "Name".
        /// </summary>
        private string _Name;
        public string Name { get { return _Name; } set { SetField(ref _Name, value); } }

        /// <summary>
        /// Date is a non-nullable DateTime, so it reads as DateTime.MinValue until set.
        /// </summary>
        private DateTime _Date;
        public DateTime Date { get { return _Date; } set { SetField(ref _Date, value); } }
    }
}
