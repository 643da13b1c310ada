/*
 * Base for popup filter pickers: holds the shown selection text, the header and whether more than
 * one item exists, and leaves opening the popup to each subclass.
 */
namespace SchoolApp.Models.PickerModels
{
    using SchoolApp.Base.ViewModels;
    using System.Threading.Tasks;

    public abstract class BaseFilterPickerModel : PropertyChangedBase
    {
        /// <summary>
        /// Subclasses clear this while their Init fills state, so selections set there don't fire
        /// the completion callback.
        /// </summary>
        public bool IsInitiazlized { get; protected set; }

        private bool _HasManyItems;
        public bool HasManyItems
        {
            get { return _HasManyItems; }
            set
            {
                SetField(ref _HasManyItems, value);

            }
        }

        private string _SelectedText;
        public string SelectedText
        {
            get { return _SelectedText; }
            set
            {
                SetField(ref _SelectedText, value);

            }
        }

        private string _HeaderText;
        public string HeaderText
        {
            get { return _HeaderText; }
            set
            {
                SetField(ref _HeaderText, value);

            }
        }


        public abstract Task ShowPicker();

    }



}
