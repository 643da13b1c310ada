namespace SchoolApp.Models;

/// <summary>A class and section of the side screens' pickers (a row of ClassSectionLoader.CombinedSql).</summary>
public sealed record ClassItem(long ClassId, string ClassName, long SectionId, string SectionName)
{
    public string Display => string.IsNullOrEmpty(SectionName) ? ClassName : $"{ClassName} - {SectionName}";

    public override string ToString() => Display;
}
