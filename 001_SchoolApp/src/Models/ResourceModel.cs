namespace SchoolApp.Models;

/// <summary>A shared resource row of the side screens (ViewModels/Student).</summary>
public class ResourceModel
{
    public long ResourceId { get; set; }
    public string Title { get; set; } = string.Empty;
    public string FilePath { get; set; } = string.Empty;
    public string UploadedBy { get; set; } = string.Empty;
    public DateTime CreatedOn { get; set; }
}
