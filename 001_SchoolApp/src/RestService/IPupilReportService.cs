/*
 * Declares pupil report calls: report and evaluation lists, progress certificates, signing several
 * kinds of report, editing and saving reports, saving certificate comments, and reading class
 * characteristics. The two list reads and the certificate read pass their data to the supplied
 * callback. GetClassCharacteristics returns its data directly, and the other calls return an
 * ExchangeResult.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;

namespace SchoolApp.RestService
{
    public interface IPupilReportService
    {
        Task GetPupilReportList(int pupilID, Action<PupilReportData> resultMethod);

        Task GetPupilEvaluationList(int pupilID, Action<PupilEvaluationData> resultMethod);

        Task GetProgressCertificate(int certificateId, Action<ProgressCertificateData> resultMethod);

        Task<ExchangeResult<bool>> SignEvaluationReport(EvaluationReportSignModel signModel);

        Task<ExchangeResult<bool>> SignEvaluationYearReport(EvaluationReportSignModel signModel);

        Task<ExchangeResult<bool>> SignTimesheetReport(global::SchoolApp.Shared.Models.TimesheetReportSignModel signModel);

        Task<ExchangeResult<bool>> SignEducationalReport(EvaluationReportSignModel signModel);

        Task<ExchangeResult<PupilReportEditModel>> EditPupilReport(int pupilID, int? pupilReportID);

        Task<ExchangeResult<int>> SavePupilReport(string reportTypeName, PupilReportInfoModel model);

        Task<ExchangeResult<bool>> SaveCertificatePupilComments(CertificatePupilPartSaveModel model);

        Task<ClassCharacteristicsData> GetClassCharacteristics(int classID);
    }
}
