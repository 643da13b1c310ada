/*
 * Holds pupil payment data with a currency, one balance and a flat list of payments. Each payment
 * has required, paid and calculated amounts, a pay period, and optional child payment lines.
 * PupilPaymentSaveModel sends back a comment for one payment ID.
 */
using System;
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class PupilPaymentData
    {
        public string Currency { get; set; }
        /// <summary>
        /// Percentage is a string here, while BankPaymentPercent on each payment is a decimal.
        /// </summary>
        public string Percentage { get; set; }
        public string PaymentDetails { get; set; }
        public string PaymentID { get; set; }
        public List<PupilPaymentInfo> PupilPayments { get; set; }
        public decimal Balance { get; set; }
    }

    public class PupilPaymentInfo
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public DateTime LastDate { get; set; }
        public decimal RequiredAmount { get; set; }
        public decimal Fine { get; set; }
        public DateTime? PaymentPeriodFrom { get; set; }
        public DateTime? PaymentPeriodTo { get; set; }
        public decimal CalculatedFine { get; set; }
        public decimal CalculatedTotal { get; set; }
        public decimal BankPaymentPercent { get; set; }
        /// <summary>
        /// PaidAmount and PaidDate are nullable, so an unpaid entry holds no value rather than 0 or
        /// DateTime.MinValue.
        /// </summary>
        public decimal? PaidAmount { get; set; }
        public DateTime? PaidDate { get; set; }
        public bool IsWayForPay { get; set; }
        public int PupilID { get; set; }
        public string Comment { get; set; }
        public string PaymentDetails { get; set; }
        /// <summary>
        /// ChildPayments lists names with required amounts; nothing here keeps their sum equal to
        /// the parent entry's RequiredAmount.
        /// </summary>
        public List<PupilPaymentChildInfo> ChildPayments { get; set; }
    }

    public class PupilPaymentChildInfo
    {
        public string Name { get; set; }
        public decimal RequiredAmount { get; set; }
    }

    public class PupilPaymentSaveModel
    {
        public int ID { get; set; }
        public string Comment { get; set; }
    }

    public class PupilPaymentBalanceData
    {
        public string Currency { get; set; }
        public decimal Balance { get; set; }
    }

    public class PupilPaymentReviewStatusModel
    {
        public bool RefreshNotifications { get; set; }
    }
}
