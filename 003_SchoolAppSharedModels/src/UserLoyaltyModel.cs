/*
 * Describes a user's loyalty account: terms and usage text with a base URL, whether payment is
 * required, and a list of dated point entries that each carry an active flag.
 */
using System;
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class UserLoyaltyModel
    {
        public string BaseUrl { get; set; }
        public string Terms { get; set; }
        public string UsageInfo { get; set; }
        public List<UserLoyaltyPointModel> Points { get; set; }
        public bool RequirePayment { get; set; }
    }

    public class UserLoyaltyPointModel
    {
        public int Point { get; set; }
        public string Comment { get; set; }
        public DateTime Date { get; set; }
        public bool IsActive { get; set; }
    }
}
