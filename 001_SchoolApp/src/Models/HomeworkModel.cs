/*
 * Plain data row with no change notification: its text fields start as empty strings rather than
 * null, and both dates keep DateTime's default until set.
 */
namespace SchoolApp.Models;

/// <summary>A homework row of the side screens (ViewModels/Student).</summary>
public class HomeworkModel
{
    public long HomeworkId { get; set; }
    public string Subject { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public DateTime DueDate { get; set; }
    public string FilePath { get; set; } = string.Empty;
    public string CreatedBy { get; set; } = string.Empty;
    public DateTime CreatedOn { get; set; }
}
