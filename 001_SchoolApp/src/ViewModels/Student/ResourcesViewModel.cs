/*
 * Lists the resources shared with the student's class and section, newest first, and opens a
 * selected resource's file through MediaOpener using the session's base URL. LoadAsync replaces
 * Items on each call and sets IsEmpty from the result.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Input;
using SchoolApp.Models;
using SchoolApp.Services;

namespace SchoolApp.ViewModels.Student;

public partial class ResourcesViewModel : BaseViewModel
{
    private readonly DatabaseService _db;
    private readonly SessionService _session;

    public ObservableCollection<ResourceModel> Items { get; } = new();

    public ResourcesViewModel(DatabaseService db, SessionService session)
    {
        _db = db; _session = session;
        Title = "Resources";
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        await RunAsync(async () =>
        {
            // A null SectionID in ResourceClasses targets every section of the class. DISTINCT
            // stops a resource that matches through several link rows from appearing more than
            // once.
            var dt = await _db.QueryAsync(@"
                SELECT DISTINCT r.ResourceId, r.Title, r.FilePath, r.UploadedBy, r.CreatedOn
                FROM Resources r
                INNER JOIN ResourceClasses rc ON r.ResourceId = rc.ResourceId
                WHERE rc.ClassID = @classId
                  AND (rc.SectionID IS NULL OR rc.SectionID = @sectionId)
                ORDER BY r.CreatedOn DESC",
                new Dictionary<string, object?>
                {
                    ["classId"] = _session.ClassId,
                    ["sectionId"] = _session.SectionId
                });
            Items.Clear();
            foreach (System.Data.DataRow r in dt.Rows)
                Items.Add(new ResourceModel
                {
                    ResourceId = r.Long("ResourceId"),
                    Title = r.Str("Title"),
                    FilePath = r.Str("FilePath"),
                    UploadedBy = r.Str("UploadedBy"),
                    CreatedOn = r.Date("CreatedOn")
                });
            // IsEmpty is set only after Items is rebuilt, so it reflects this load's result.
            IsEmpty = Items.Count == 0;
        }, "Could not load resources.");
    }

    [RelayCommand]
    private async Task OpenAsync(ResourceModel? resource)
    {
        // Only a null resource is skipped here, and FilePath is passed on as it was read.
        if (resource is null) return;
        await MediaOpener.OpenAsync(_session.BaseUrl, resource.FilePath);
    }
}
