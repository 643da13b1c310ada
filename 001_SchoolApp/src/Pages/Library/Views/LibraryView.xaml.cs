using SchoolApp.Models;

namespace SchoolApp.Pages.Library.Views;

public partial class LibraryView
{
    public LibraryView()
    {
        InitializeComponent();
    }

    public void SetBindingContext(object viewModel)
    {
        BindingContext = viewModel;
        // The list and search box get the view model directly as well.
        listView.BindingContext = viewModel;
        filterText.BindingContext = viewModel;
    }

    /// <summary>
    /// Handles the filter text change event.
    /// </summary>
    private void OnFilterTextChanged(object sender, TextChangedEventArgs e)
    {
        OnSearch();
    }

    private void OnFilterTextUnfocused(object sender, FocusEventArgs e)
    {
        listView.RefreshView();
    }

    /// <summary>
    /// Performs the search operation.
    /// </summary>
    private void OnSearch()
    {
        if (listView.DataSource != null)
        {
            // The filter is reassigned on every keystroke, and RefreshFilter reapplies it to the
            // current text.
            listView.DataSource.Filter = FilterContacts;
            listView.DataSource.RefreshFilter();
        }
    }

    /// <summary>
    /// Filters the library resources by name or author based on the filter text.
    /// </summary>
    /// <param name="obj">The object to filter.</param>
    /// <returns>True if the object matches the filter criteria; otherwise, false.</returns>
    private bool FilterContacts(object obj)
    {
        // Fewer than three characters, including empty or null text, lets every item through, so
        // clearing the box or typing one or two letters shows the full list again.
        if (string.IsNullOrEmpty(filterText.Text) || filterText.Text.Length < 3)
            return true;

        // Matches case-insensitively on name or author; a null name or author counts as no match,
        // and non-LibraryResourceInfo items are always hidden once filtering applies.
        return obj is LibraryResourceInfo book 
               && ((book.Name?.ToLower().Contains(filterText.Text.ToLower()) ?? false) || (book.Author?.ToLower().Contains(filterText.Text.ToLower()) ?? false));
    }
}
