/*
 * A loyalty points summary: the total, a URL, usage text and the individual point entries. Each
 * entry holds an amount, a comment, an active flag and a date kept as text. TotalPoints is stored
 * on its own and is not summed from Points here, so the two can differ if only one is updated.
 */
using System.Collections.Generic;
namespace SchoolApp.Models
{
    public class LoyaltyPoints : Base.ViewModels.BaseEntityModel
    {
        private int _TotalPoints;
        public int TotalPoints
        {
            get { return _TotalPoints; }
            set { SetField(ref _TotalPoints, value); }
        }

        private string _URL;
        public string URL
        {
            get { return _URL; }
            set { SetField(ref _URL, value); }
        }

        private string _UsageInfo;
        public string UsageInfo
        {
            get { return _UsageInfo; }
            set { SetField(ref _UsageInfo, value); }
        }

        private List<LoyaltyPoint> _Points;
        public List<LoyaltyPoint> Points
        {
            get { return _Points; }
            set { SetField(ref _Points, value); }
        }
    }

    /// <summary>
    /// One entry in the points list, with each property raising change notification through
    /// SetField.
    /// </summary>
    public class LoyaltyPoint : Base.ViewModels.BaseEntityModel
    {
        private int _Point;
        public int Point
        {
            get { return _Point; }
            set { SetField(ref _Point, value); }
        }

        private string _Comment;
        public string Comment
        {
            get { return _Comment; }
            set { SetField(ref _Comment, value); }
        }

        private bool _IsActive;
        public bool IsActive
        {
            get { return _IsActive; }
            set { SetField(ref _IsActive, value); }
        }

        /// <summary>
        /// The date is kept as a string, so sorting or comparing entries by it works on text, not
        /// on calendar order.
        /// </summary>
        private string _Date;
        public string Date
        {
            get { return _Date; }
            set { SetField(ref _Date, value); }
        }
    }
}
