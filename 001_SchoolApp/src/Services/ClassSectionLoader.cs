/*
 * Exposes one shared SQL query that lists each distinct class and section pair found on student
 * accounts.
 */
namespace SchoolApp.Services
{
    /// <summary>
    /// Central helper for loading class + section data.
    /// </summary>
    public static class ClassSectionLoader
    {
        /// <summary>
        /// ISNULL turns a missing section into id 0 and an empty name, so sectionless classes still
        /// return a row.
        /// </summary>
        public const string CombinedSql = @"
        SELECT DISTINCT
               ClassID,
               ClassName,
               ISNULL(SectionID, 0)   AS SectionID,
               ISNULL(SectionName, '') AS SectionName
        FROM Account
        WHERE AccountsGroupName IN ('Student','Students')
          AND ClassID  IS NOT NULL
          AND ClassName IS NOT NULL AND LTRIM(RTRIM(ClassName)) <> ''
        ORDER BY ClassName, SectionName";
    }
}
