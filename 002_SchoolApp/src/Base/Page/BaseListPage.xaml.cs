/*
 * A list page that shows its items through SelectableList and offers deleting or cancelling a
 * multi-selection through action buttons. The constructor routes the list's selection and swipe
 * callbacks to this page, and OnAppearing adds a bottom delete button and a top checkmark bound to
 * the two commands. Each selection change shows the bottom buttons only while items are selected
 * and the top ones only while multiselect is on. The deletion itself is left to DeleteItemsAction.
 */
using System;
using SchoolApp.Base.Controls;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SchoolApp.Base.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [ContentProperty("InnerContent")]
    public partial class BaseListPage : BasePage
    {
        public View BackgroundInnerContent
        {
            get { return ListBackgroundContainer.Content; }
            set { ListBackgroundContainer.Content = value; }
        }

        public DataTemplate ListItemTemplate
        {
            get { return SelectableList.ItemTemplate; }
            set { SelectableList.ItemTemplate = value; }
        }

        /// <summary>
        /// Forwards to InnerContent, the property the ContentProperty attribute names, so setting
        /// Content in code places the view where XAML children go.
        /// </summary>
        public View Content
        {
            get { return InnerContent; }
            set
            {
                InnerContent = value;
            }
        }

        public ICommand DeleteItemsCommand;
        public ICommand CancelSelectionCommand;

        public Action<System.Collections.Generic.List<object>> DeleteItemsAction;

        public BaseListPage()
        {
            InitializeComponent();

            this.SelectableList.SelectedItemsChanged = this.SelectedItemsChanged;

            this.CancelSelectionCommand = new Command(this.CancelSelection);
            this.DeleteItemsCommand = new Command(this.DeleteItems);

            this.SelectableList.ListSwipeLeft = this.ListSwipeLeft;
            this.SelectableList.ListSwipeRight = this.ListSwipeRight;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            AddBottomActionButton(Color.FromHex("#F39200"), "Trash_Can.png", this.DeleteItemsCommand);
            AddTopActionButton(Color.FromHex("#95C11F"), "Checkmark.png", this.CancelSelectionCommand);
        }

        private void SelectedItemsChanged()
        {
            this.ChangeBottomActionGridVisibility(this.SelectableList.SelectedItems.Count > 0);
            this.ChangeTopActionGridVisibility(this.SelectableList.IsMultiselectEnabled);
        }

        private void CancelSelection()
        {
            this.SelectableList.DeselectItems();
        }

        private void DeleteItems()
        {
            // Cast and ToList copy the selection into a new list before DeselectItems runs, so the
            // action gets the items chosen at the press rather than a live view of the selection.
            DeleteItemsAction( this.SelectableList.SelectedItems.Cast<object>().ToList() );

            this.SelectableList.DeselectItems();
        }

        /// <summary>
        /// Empty by default; SelectableList calls these on a swipe, and derived pages can override
        /// them.
        /// </summary>
        protected virtual void ListSwipeLeft()
        {
        }

        protected virtual void ListSwipeRight()
        {
        }
    }
}
