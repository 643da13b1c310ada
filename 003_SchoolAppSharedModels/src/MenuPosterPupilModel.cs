/*
 * A pupil's transactions by day, each with a comment, a total and per-product totals, plus a
 * currency and a person code.
 */
using System;
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class MenuPosterPupilModel
    {
        public List<MenuPosterPupilTransactionModel> MenuPupilModels { get; set; }
        public string Currency { get; set; }
        public string PersonCode { get; set; }
    }

    public class MenuPosterPupilTransactionModel
    {
        public DateTime Day { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// Decimal keeps amounts exact in base ten; for example, 0.1 + 0.2 sums to exactly 0.3.
        /// </summary>
        public decimal TotalAmount { get; set; }

        public List<MenuPosterPupilProductModel> Products { get; set; }
    }

    public class MenuPosterPupilProductModel
    {
        public string Name { get; set; }
        public decimal TotalAmount { get; set; }
    }
}
