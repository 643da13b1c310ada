/*
 * Defines two bindable types. One is a transaction with preformatted time and price strings, a
 * comment and a list of products. The other is the product, with a name and a price string. Prices
 * and times are kept only as text, so no sums are computed here and the transaction price is not
 * derived from its products.
 */
using SchoolApp.Base.ViewModels;
using System.Collections.Generic;

namespace SchoolApp.Models
{
    public class MenuPosterPupilTransaction : BaseEntityModel
    {
        private string _TimeString;

        public string TimeString
        {
            get { return _TimeString; }
            set { SetField(ref _TimeString, value); }
        }

        private string _PriceString;

        public string PriceString
        {
            get { return _PriceString; }
            set { SetField(ref _PriceString, value); }
        }

        private string _Comment;

        public string Comment
        {
            get { return _Comment; }
            set { SetField(ref _Comment, value); }
        }

        /// <summary>
        /// Null until assigned; edits to the list bypass SetField.
        /// </summary>
        private List<MenuPosterPupilProduct> _ProductItems;

        public List<MenuPosterPupilProduct> ProductItems
        {
            get { return _ProductItems; }
            set { SetField(ref _ProductItems, value); }
        }
    }
    /// <summary>
    /// Product entry listed by MenuPosterPupilTransaction.ProductItems, with its price already
    /// formatted as text.
    /// </summary>
    public class MenuPosterPupilProduct : BaseEntityModel
    {
        private string _Name;

        public string Name
        {
            get { return _Name; }
            set { SetField(ref _Name, value); }
        }

        private string _PriceString;

        public string PriceString
        {
            get { return _PriceString; }
            set { SetField(ref _PriceString, value); }
        }
    }
}
