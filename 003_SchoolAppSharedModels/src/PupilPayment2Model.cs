/*
 * Carries pupil payment data grouped by balance, each balance with its own list of payments.
 * PupilPaymentBaseInfo is bound to PupilPaymentJsonConverter, which reads the PupilPaymentType
 * field first and then fills an instance of the matching subtype. A list typed as the base class
 * can therefore hold income and outcome objects. Writing falls back to normal serialization.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SchoolApp.Shared.Extensions;

namespace SchoolApp.Shared.Models
{
    public class PupilPayment2Data
    {
        public string Currency { get; set; }
        public string Percentage { get; set; }
        public string PaymentDetails { get; set; }
        public string PaymentID { get; set; }
        public bool ShowAdditionalCurrency { get; set; }
        public bool ShowEndDateBalance { get; set; }
        public string AdditionalCurrency { get; set; }

        public List<PupilPaymentBalanceInfo> PupilPaymentBalanceList { get; set; }
    }

    public class PupilPaymentBalanceInfo
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Details { get; set; }
        public bool IsWayForPay { get; set; }
        public List<PupilPaymentBaseInfo> PupilPayments { get; set; }
        public decimal Balance { get; set; }
        public decimal AdditionalBalance { get; set; }
        public decimal EndDateBalance { get; set; }
        public int NumberOfNotViewedPupilPayments { get; set; }
    }

    [JsonConverter(typeof(PupilPaymentJsonConverter))]
    public class PupilPaymentBaseInfo
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public DateTime Date { get; set; }
        public decimal Amount { get; set; }
        public PupilPaymentType PupilPaymentType { get; set; }
        public int? PupilPaymentBalanceID { get; set; }
    }

    public class PupilPaymentIncomeInfo : PupilPaymentBaseInfo
    {
        /// <summary>
        /// Sets the type here, so an income built in code reports Income without any JSON. Populate
        /// may then set the same value again from the input.
        /// </summary>
        public PupilPaymentIncomeInfo()
        {
            PupilPaymentType = PupilPaymentType.Income;
        }

        public string Comment { get; set; }
        public bool CommentApproved { get; set; }
    }
    public class PupilPaymentOutcomeInfo : PupilPaymentBaseInfo
    {
        public PupilPaymentOutcomeInfo()
        {
            PupilPaymentType = PupilPaymentType.Outcome;
        }

        public decimal Fine { get; set; }
        public decimal BankPaymentPercent { get; set; }
        public decimal CalculatedFine { get; set; }
        public decimal CalculatedTotal { get; set; }
        public DateTime? PaymentPeriodFrom { get; set; }
        public DateTime? PaymentPeriodTo { get; set; }
        public string InternalComment { get; set; }
        public string Comment { get; set; }
    }

    public class PupilPayment2BalanceData
    {
        public string Currency { get; set; }
        public List<PupilPaymentBalanceSimpleModel> Balances { get; set; }
    }

    public class PupilPaymentBalanceSimpleModel
    {
        public string Name { get; set; }
        public decimal Balance { get; set; }
    }

    public class PupilPayment2SaveModel
    {
        public int ID { get; set; }
        public string Comment { get; set; }
    }

    public class PupilPaymentJsonConverter: JsonConverter
    {
        /// <summary>
        /// Because CanWrite is false, Json.NET serializes these objects in its normal way and never
        /// calls WriteJson.
        /// </summary>
        public override bool CanWrite => false;
        /// <summary>
        /// Only the exact base type matches; subtypes are not claimed through CanConvert.
        /// </summary>
        public override bool CanConvert(Type objectType) => objectType == typeof(PupilPaymentBaseInfo);
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Buffers the whole object so the type field can be read before a class is chosen,
            // whatever the key order in the input.
            var jo = JObject.Load(reader);
            var name = nameof(PupilPaymentBaseInfo.PupilPaymentType);
            // Tries the key PupilPaymentType first, then the key that ToCamelCaseString builds
            // from it. TryParse accepts a member name or a numeric string; if parsing fails, type
            // keeps the enum's default value.
            Enum.TryParse(jo.ContainsKey(name) ? jo[name].Value<string>() : jo[name.ToCamelCaseString()].Value<string>(), out PupilPaymentType type);
            switch(type)
            {
                case PupilPaymentType.Income:
                    var income = new PupilPaymentIncomeInfo();
                    // The original reader is already consumed, so a new reader runs over the
                    // buffered object. Populate fills the instance made here instead of creating
                    // one.
                    serializer.Populate(jo.CreateReader(), income);
                    return income;
                case PupilPaymentType.Outcome:
                    var outcome = new PupilPaymentOutcomeInfo();
                    serializer.Populate(jo.CreateReader(), outcome);
                    return outcome;
                default:
                    // Any other type value returns a bare base object with only PupilPaymentType
                    // set. ID, Name, Date, Amount and the balance ID stay at their defaults.
                    return new PupilPaymentBaseInfo { PupilPaymentType = type };
            }
        }
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
    }
}
