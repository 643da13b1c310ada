/*
 * Base for list page models. It holds Items and the edit and selection flags, and passes each
 * chosen item to OnSelectedItemChanged. Deletions arrive from the page: on each appearance it
 * resets SelectedItem and gives the BaseListPage its DeleteItems callback. That callback casts the
 * page's objects to T before calling OnDeleteSelectedItems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SchoolApp.Base.Page;
using Xamarin.Forms;

namespace SchoolApp.Base.ViewModels
{
    public abstract class BaseListPageModel<T> : BasePageModel
    {
        private List<T> _Items;
        public List<T> Items 
        {
            get { return _Items; }
            set
            {
                _Items = value;
                RaisePropertyChanged("Items");
            }
        }

        public T SelectedItem
        {
            // Always returns default(T), so a binding that reads it back sees no selection. Each
            // assignment goes to OnSelectedItemChanged and is then announced.
            get { return default(T); }
            set
            {
                OnSelectedItemChanged(value);
                RaisePropertyChanged("SelectedItem");
            }
        }

        private bool _HasEditRight;
        public bool HasEditRight
        {
            get { return _HasEditRight; }
            set
            {
                _HasEditRight = value;
                // After each set of HasEditRight, IsMultiselectionAllowed has the same value,
                // though it can still be set on its own.
                IsMultiselectionAllowed = value;
                RaisePropertyChanged("HasEditRight");
            }
        }

        private bool _IsMultiselectionAllowed;
        public bool IsMultiselectionAllowed
        {
            get { return _IsMultiselectionAllowed; }
            set
            {
                _IsMultiselectionAllowed = value;
                RaisePropertyChanged("IsMultiselectionAllowed");
            }
        }

        private bool _IsSelectionDisabled;
        public bool IsSelectionDisabled
        {
            get { return _IsSelectionDisabled; }
            set
            {
                _IsSelectionDisabled = value;
                RaisePropertyChanged("IsSelectionDisabled");
            }
        }

        protected abstract void OnSelectedItemChanged(T item);

        protected virtual void OnDeleteSelectedItems(List<T> items)
        {
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // The assignment calls OnSelectedItemChanged with default(T), such as null, so
            // subclasses must accept that value.
            SelectedItem = default(T);
            (CurrentPage as BaseListPage).DeleteItemsAction = new Action<List<object>>(DeleteItems);
        }

        void DeleteItems(List<object> items)
        {
            // Cast<T> throws InvalidCastException if the page passes an item that is not a T.
            OnDeleteSelectedItems(items.Cast<T>().ToList());
        }
    }
}
