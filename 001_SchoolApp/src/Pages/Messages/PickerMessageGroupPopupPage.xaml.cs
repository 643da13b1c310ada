/*
 * A popup that shows message groups as tabs above a searchable list of items. The constructor adds
 * one tab per group and selects the model's current group. It then links tab changes back to the
 * model's SelectedGroup. The model gets two delegates it can call to show or hide search, and the
 * page answers by setting or clearing a filter on the list's data source. When the page
 * disappears, the list is detached from its bindings and data.
 */
using Akavache;
using Newtonsoft.Json;
using SchoolApp.Base.Popups;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.ListView.Helpers;
using Syncfusion.Maui.TabView;
using System;
using System.Linq;
using System.Reflection;
using System.Reactive.Linq;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration;
using static Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page;
using SchoolApp.Base.Helpers;

/// <summary>
/// Представление группы сообщений
/// </summary>
namespace SchoolApp.Pages.Messages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PickerMessageGroupPopupPage : BasePopupPage
    {
        /// <summary>
        /// The same object as BindingContext, kept typed so the tab handler can read Groups and
        /// write SelectedGroup.
        /// </summary>
        private PickerMessageGroupModel _PageModel = null;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="model">Модель представления</param>
        public PickerMessageGroupPopupPage(PickerMessageGroupModel model)
        {
            InitializeComponent();
            BindingContext = model;
            _PageModel = model;

            // Tabs are added in the order of model.Groups, so a tab's index equals its group's
            // position, which TabView_SelectionChanged relies on.
            foreach (var group in model.Groups)
            {
                this.tabView.Items.Add(
                    new SfTabItem()
                    {
                        Header = group.GroupName,
                        FontFamily = Application.Current.Resources.MediumFontFamily(),
                        Content = new Grid() { Padding = new Thickness(0) }
                    });
            }

            // IndexOf gives -1 when SelectedGroup is null or not in Groups, and then the tab view
            // keeps its default selection.
            var selectedIndex = model.Groups.IndexOf(model.SelectedGroup);

            if (selectedIndex >= 0)
            {
                tabView.SelectedIndex = selectedIndex;
            }

            // The handler is attached after the initial index is set, so that first selection does
            // not run it.
            tabView.SelectionChanged += TabView_SelectionChanged;

            // The model calls these delegates to show or hide search, and the filter logic stays
            // here because this page holds the list control.
            model.SearchVisible = () => OnSearch();
            model.SearchHidden = () => OnSearchHidden();

            On<iOS>().SetUseSafeArea(true);
        }

        private void TabView_SelectionChanged(object sender, TabSelectionChangedEventArgs e)
        {
            // NewIndex indexes Groups directly, which works because the tabs follow the order of
            // Groups.
            var info = _PageModel.Groups[(int)e.NewIndex];

            _PageModel.SelectedGroup = info;
        }

        private void ListView_Loaded(object sender, ListViewLoadedEventArgs e)
        {
            var parent = ItemsList.Parent as Microsoft.Maui.Controls.StackLayout;
            var height = parent.Height;

            var visualContainer = ItemsList.GetVisualContainer();
            // TotalExtent is read by name through reflection from the list's visual container and
            // is taken as the full height of the rows.
            var totalExtent =
                (double)visualContainer.GetType()
                .GetRuntimeProperties()
                .FirstOrDefault((container) => container.Name == "TotalExtent")
                .GetValue(visualContainer);

            // The container shrinks only when the rows are more than 20 units shorter than it. For
            // example, height 400 and extent 250 give HeightRequest 260, while an extent of 385
            // leaves it unchanged.
            if (totalExtent + 20 < height)
            {
                parent.HeightRequest = totalExtent + 10;
            }
        }

        protected override void OnDisappearing()
        {
            // The bindings are removed first so the list is detached from the model before its
            // source and selection are set to null.
            ItemsList.RemoveBinding(SfListView.ItemsSourceProperty);
            ItemsList.RemoveBinding(SfListView.SelectedItemProperty);
            ItemsList.ItemsSource = null;
            ItemsList.SelectedItem = null;
            base.OnDisappearing();
        }

        /// <summary>
        /// Вызывается при закрытии поиска
        /// </summary>
        private void OnSearchHidden()
        {
            // With the text cleared, FilterContacts would pass every item, and removing the Filter
            // also drops the predicate itself.
            filterText.Text = string.Empty;
            if (ItemsList.DataSource != null)
            {
                ItemsList.DataSource.Filter = null;
            }
        }
        
        /// <summary>
        /// Вызывается при изменении текста фильтра
        /// </summary>
        private void OnFilterTextChanged(object sender, TextChangedEventArgs e)
        {
            OnSearch();
        }

        /// <summary>
        /// Вызывается при потере фокуса на фильтре
        /// </summary>
        private void OnFilterTextUnfocused(object sender, FocusEventArgs e)
        {
            ItemsList.RefreshView();
        }

        /// <summary>
        /// Вызывается для поиска
        /// </summary>
        private void OnSearch()
        {
            if (ItemsList.DataSource != null)
            {
                // The predicate is reassigned on each call, and RefreshFilter then runs
                // FilterContacts again on every item against the current text.
                ItemsList.DataSource.Filter = FilterContacts;
                ItemsList.DataSource.RefreshFilter();
            }
        }

        /// <summary>
        /// Определяет, будет ли этот элемент данных включен в конечный представленный список
        /// </summary>
        /// <param name="obj">Объект данных, который нужно отфильтровать</param>
        /// <returns>
        /// Возвращает значение true, если объект данных передается фильтру; в противном случае — false.
        /// </returns>
        private bool FilterContacts(object obj)
        {
            // Fewer than three characters shows every item, so "ab" keeps the full list and "abc"
            // starts filtering.
            if (string.IsNullOrEmpty(filterText.Text) || filterText.Text.Length < 3)
            {
                return true;
            }

            // Both sides are lowercased for a case-insensitive substring match, so "mat" matches
            // "Mathematics".
            if ((obj as MessageGroupPopupItemModel).ItemName.ToLower().Contains(filterText.Text.ToLower()))
            {
                return true;
            }
            return false;
        }
    }
}
