/*
 * A named recipient group of a given type that lists user ID strings, with a temporary integer ID.
 */
using System;
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class RecipientGroupModel
    {
        public int TempID { get; set; }
        public string FullName { get; set; }
        public RecipientType Type { get; set; }

        public List<string> UserIDList { get; set; }
    }
}
