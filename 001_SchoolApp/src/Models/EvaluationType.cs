/*
 * Kinds of evaluation, from discipline and timesheet ones to yearly ones and reports.
 */
namespace SchoolApp.Models
{
    public enum EvaluationType
    {
        DisciplineEvaluation,
        Timesheet,
        TimesheetYear,
        ProgressCertificate,
        DisciplineYearEvaluation,
        EducationalReport,
    }
}
