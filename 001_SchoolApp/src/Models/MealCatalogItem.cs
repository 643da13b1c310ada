/*
 * Bindable meal catalog entry holding a name, a description, ingredients as both plain and
 * formatted text, and an image source. Its size is computed once in the constructor from the
 * screen width.
 */
using SchoolApp.Base.ViewModels;

namespace SchoolApp.Models
{
    public class MealCatalogItem : BaseEntityModel
    {
        /// <summary>
        /// Sizes the item from App.ScreenWidth at creation time. A width of 360 gives an item 120
        /// wide and 80 high, a 3:2 ratio. Existing items are not resized when the screen width
        /// changes later, unless both sizes are set again.
        /// </summary>
        public MealCatalogItem()
        {
            ItemWidth = App.ScreenWidth / 3;
            // Reads ItemWidth back, so the width assignment above must run first.
            ItemHeight = ItemWidth / 1.5;
        }

        private double _ItemHeight;

        public double ItemHeight
        {
            get { return _ItemHeight; }
            set { SetField(ref _ItemHeight, value); }
        }

        private double _ItemWidth;

        public double ItemWidth
        {
            get { return _ItemWidth; }
            set { SetField(ref _ItemWidth, value); }
        }

        private string _Name;

        public string Name
        {
            get { return _Name; }
            set { SetField(ref _Name, value); }
        }

        private string _Description;

        public string Description
        {
            get { return _Description; }
            set { SetField(ref _Description, value); }
        }

        private string _IngredientsString;

        public string IngredientsString
        {
            get { return _IngredientsString; }
            set { SetField(ref _IngredientsString, value); }
        }

        /// <summary>
        /// This is the formatted counterpart of IngredientsString; the class does not derive one
        /// from the other.
        /// </summary>
        private Microsoft.Maui.Controls.FormattedString _Ingredients;

        public Microsoft.Maui.Controls.FormattedString Ingredients
        {
            get { return _Ingredients; }
            set { SetField(ref _Ingredients, value); }
        }

        private string _ImageSource;

        public string ImageSource
        {
            get { return _ImageSource; }
            set { SetField(ref _ImageSource, value); }
        }

    }
}
