/*
 * Bindable menu value with a name, an optional count, a photo URL, ingredient text, allergen
 * ingredient text, an AnyIngredients flag and extra info. Each property is stored on its own, so
 * whoever fills the object must keep the flag and the two ingredient strings consistent.
 */
using SchoolApp.Base.ViewModels;

namespace SchoolApp.Models
{
    public class MenuGroupValue : BaseEntityModel
    {
        private string _Name;

        public string Name
        {
            get { return _Name; }
            set { SetField(ref _Name, value); }
        }

        /// <summary>
        /// Nullable, so a missing count stays distinct from a count of zero.
        /// </summary>
        private int? _Count;

        public int? Count
        {
            get { return _Count; }
            set { SetField(ref _Count, value); }
        }

        private string _PhotoUrl;

        public string PhotoUrl
        {
            get { return _PhotoUrl; }
            set { SetField(ref _PhotoUrl, value); }
        }

        private string _Ingredients;

        public string Ingredients
        {
            get { return _Ingredients; }
            set { SetField(ref _Ingredients, value); }
        }

        private string _AllergenIngredients;

        public string AllergenIngredients
        {
            get { return _AllergenIngredients; }
            set { SetField(ref _AllergenIngredients, value); }
        }

        /// <summary>
        /// Not computed from Ingredients or AllergenIngredients, so it can be false while those
        /// strings hold text.
        /// </summary>
        private bool _AnyIngredients;

        public bool AnyIngredients
        {
            get { return _AnyIngredients; }
            set { SetField(ref _AnyIngredients, value); }
        }

        private string _AdditionalInfo;

        public string AdditionalInfo
        {
            get { return _AdditionalInfo; }
            set { SetField(ref _AdditionalInfo, value); }
        }
    }
}
