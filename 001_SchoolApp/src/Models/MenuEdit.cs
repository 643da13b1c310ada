/*
 * Bindable editable menu position holding the meal group type, group and time ids, a name, a
 * decimal price, an amount, a date and a MealDictionaryModel reference. MenuPupilEdit derives from
 * it, and PupilMenuEditItem writes its own Amount into this Amount.
 */
using SchoolApp.Base.ViewModels;
using SchoolApp.Shared.Models;
using System;

namespace SchoolApp.Models
{
    public class MenuEdit : BaseEntityModel
    {

        public int MealGroupTypeId
        {
            get { return _MealGroupTypeId; }
            set { SetField(ref _MealGroupTypeId, value); }
        }

        private int _MealGroupTypeId;

        public int MealGroupId
        {
            get { return _MealGroupId; }
            set { SetField(ref _MealGroupId, value); }
        }

        private int _MealGroupId;

        public int MealGroupTimeId
        {
            get { return _MealGroupTimeId; }
            set { SetField(ref _MealGroupTimeId, value); }
        }

        private int _MealGroupTimeId;

        public string Name
        {
            get { return _Name; }
            set { SetField(ref _Name, value); }
        }

        private string _Name;

        /// <summary>
        /// Decimal keeps currency values exact in base ten; no rounding or sign check happens here.
        /// </summary>
        public decimal Price
        {
            get { return _Price; }
            set { SetField(ref _Price, value); }
        }

        private decimal _Price;

        /// <summary>
        /// No lower bound is enforced, so zero or negative amounts are stored as given.
        /// </summary>
        public int Amount
        {
            get { return _Amount; }
            set { SetField(ref _Amount, value); }
        }

        private int _Amount;

        public DateTime Date
        {
            get { return _Date; }
            set { SetField(ref _Date, value); }
        }

        private DateTime _Date;

        /// <summary>
        /// Plain auto-property outside SetField.
        /// </summary>
        public MealDictionaryModel MealDictionary { get; set; }
    }
}
