/*
 * Extends MenuEdit with three flags for selection, editing and cancel-only state.
 */
using SchoolApp.Base.ViewModels;
using SchoolApp.Shared.Models;

namespace SchoolApp.Models
{
    public class MenuPupilEdit : MenuEdit
    {
        /// <summary>
        /// The three flags are independent stored values, and setting one does not change the
        /// others.
        /// </summary>
        public bool IsSelected
        {
            get { return _IsSelected; }
            set { SetField(ref _IsSelected, value); }
        }

        private bool _IsSelected;

        public bool IsEditable
        {
            get { return _IsEditable; }
            set { SetField(ref _IsEditable, value); }
        }

        private bool _IsEditable;

        /// Отменяем всегда можно, редактируем до окончания обработки заказа
        public bool IsCancellableNotEditable
        {
            get { return _IsCancellableNotEditable; }
            set { SetField(ref _IsCancellableNotEditable, value); }
        }

        /// <summary>
        /// Like the two flags above, nothing in this class derives this value from IsEditable or
        /// the order state; the code that sets it must keep them consistent.
        /// </summary>
        private bool _IsCancellableNotEditable;
    }
}
