/*
 * Loads the homework assigned to the signed-in student's class and section into Items, newest
 * first, and opens an item's attached file through MediaOpener using the session's base URL.
 * LoadAsync reads the class and section ids from the session, rebuilds the list and sets IsEmpty,
 * while OpenAsync is bound per item.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Input;
using SchoolApp.Models;
using SchoolApp.Services;

namespace SchoolApp.ViewModels.Student;

public partial class HomeworkViewModel : BaseViewModel
{
    private readonly DatabaseService _db;
    private readonly SessionService _session;

    public ObservableCollection<HomeworkModel> Items { get; } = new();

    public HomeworkViewModel(DatabaseService db, SessionService session)
    {
        _db = db; _session = session;
        Title = "Homework";
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        await RunAsync(async () =>
        {
            // Homework linked with a null SectionID applies to every section of the class.
            // DISTINCT collapses duplicates: a homework linked both to the class with no section
            // and to section 2 joins twice for a section-2 student, but it is listed once.
            var dt = await _db.QueryAsync(@"
                SELECT DISTINCT h.HomeworkId, h.Subject, h.Description, h.DueDate, h.FilePath, h.CreatedBy, h.CreatedOn
                FROM Homework h
                INNER JOIN HomeworkClasses hc ON h.HomeworkId = hc.HomeworkId
                WHERE hc.ClassId = @classId
                  AND (hc.SectionID IS NULL OR hc.SectionID = @sectionId)
                ORDER BY h.CreatedOn DESC",
                new Dictionary<string, object?>
                {
                    ["classId"] = _session.ClassId,
                    ["sectionId"] = _session.SectionId
                });
            // Cleared before the refill so that repeated loads replace the list rather than append
            // to it.
            Items.Clear();
            foreach (System.Data.DataRow r in dt.Rows)
                Items.Add(new HomeworkModel
                {
                    HomeworkId = r.Long("HomeworkId"),
                    Subject    = r.Str("Subject"),
                    Description = r.Str("Description"),
                    DueDate    = r.Date("DueDate"),
                    FilePath   = r.Str("FilePath"),
                    CreatedBy  = r.Str("CreatedBy"),
                    CreatedOn  = r.Date("CreatedOn")
                });
            IsEmpty = Items.Count == 0;
        }, "Could not load homework.");
    }

    [RelayCommand]
    private async Task OpenAsync(HomeworkModel? hw)
    {
        // A null item or a blank path does nothing.
        if (hw is null || string.IsNullOrWhiteSpace(hw.FilePath)) return;
        await MediaOpener.OpenAsync(_session.BaseUrl, hw.FilePath);
    }
}
