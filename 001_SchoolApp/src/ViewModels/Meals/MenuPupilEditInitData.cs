namespace SchoolApp.ViewModels.Meals;

/// <summary>
/// Stores the data needed to initialize the MenuPupilEditPage
/// </summary>
public class MenuPupilEditInitData
{
    /// <summary>
    /// Date of the week to show
    /// </summary>
    public DateTime SelectedWeekDate { get; set; }
    
    /// <summary>
    /// Date to select (can be null)
    /// </summary>
    public DateTime? DateToSelect { get; set; }

    /// <summary>
    /// Show the list of courses available
    /// </summary>
    public bool ShowCatalog { get; set; }
}
