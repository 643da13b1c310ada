using System;

namespace SchoolApp.Shared.Models
{
    /// <summary>
    /// One menu entry identified by group, group type and group time IDs, with a name, a date and
    /// an integer amount.
    /// </summary>
    public class MenuEditModel
    {
        public int MenuGroupID { get; set; }
        public int MenuGroupTypeID { get; set; }
        public int MenuGroupTimeID { get; set; }

        public string Name { get; set; }
        public DateTime Date { get; set; }
        public int Amount { get; set; }
    }
}
