/*
 * Gives the app access to the server's pupil-report endpoints under "api/PupilReport". Reads of
 * report lists, evaluation lists, certificates and class characteristics go through CacheManager,
 * each with a key built as class name, method name and ID, and a private fetch method as the
 * loader. Signing, editing and saving call the REST client directly and return its ExchangeResult
 * unchanged. After a save that returns a positive ID, SavePupilReportCache rewrites the cached
 * report lists for that pupil, so it depends on the key format used by GetPupilReportList.
 */
namespace SchoolApp.RestService
{
    using Akavache;
    using System.Reactive.Linq;
    using Newtonsoft.Json;
    using SchoolApp.Base.RestService;
    using SchoolApp.Shared.Models;
    using SchoolApp.Synchronization;
    using System;
    using System.Linq;
    using System.Net.Http;
    using System.Threading.Tasks;

    public class PupilReportService : IPupilReportService
    {
        /// <summary>
        /// Set once in the constructor and used by every server call in this class.
        /// </summary>
        private readonly IRestServiceClient _ExchangeService;

        /// <summary>
        /// Endpoint paths are this prefix plus "/" and an action name, e.g.
        /// "api/PupilReport/SignEvaluationReport".
        /// </summary>
        private string GetBaseResource()
        {
            return "api/PupilReport";
        }

        public PupilReportService(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;
        }

        /// <summary>
        /// For pupil 7 the key is "PupilReportService|GetPupilReportList|7"; SavePupilReportCache
        /// searches for this exact suffix, so changing the format here stops saved reports from
        /// reaching the cached list. Data is handed to resultMethod rather than returned through
        /// the Task.
        /// </summary>
        public async Task GetPupilReportList(int pupilID, Action<PupilReportData> resultMethod)
        {
            await CacheManager.Instance.GetCacheThenServiceValue(
                $"{nameof(PupilReportService)}|{nameof(GetPupilReportList)}|{pupilID}",
                async () => await GetPupilReportListAsync(pupilID),
                resultMethod,
                true
                );
        }
        /// <summary>
        /// Same pattern as GetPupilReportList, with one key per pupil and
        /// GetPupilEvaluationListAsync as the loader.
        /// </summary>
        public async Task GetPupilEvaluationList(int pupilID, Action<PupilEvaluationData> resultMethod)
        {
            await CacheManager.Instance.GetCacheThenServiceValue(
                $"{nameof(PupilReportService)}|{nameof(GetPupilEvaluationList)}|{pupilID}",
                async () => await GetPupilEvaluationListAsync(pupilID),
                resultMethod,
                true
                );
        }
        /// <summary>
        /// The key ends in the certificate ID rather than a pupil ID, so each certificate is cached
        /// separately.
        /// </summary>
        public async Task GetProgressCertificate(int certificateId, Action<ProgressCertificateData> resultMethod)
        {
            await CacheManager.Instance.GetCacheThenServiceValue(
                $"{nameof(PupilReportService)}|{nameof(GetProgressCertificate)}|{certificateId}",
                async () => await GetProgressCertificateAsync(certificateId),
                resultMethod,
                true
                );
        }
        /// <summary>
        /// Posts the model as the request and passes InternetConnectionPage as the action for a
        /// missing connection; no cache entry is touched, so cached evaluation lists are not
        /// updated by signing.
        /// </summary>
        public async Task<ExchangeResult<bool>> SignEvaluationReport(EvaluationReportSignModel signModel)
        {
            var result = await _ExchangeService.Post<bool>(
                $"{GetBaseResource()}/SignEvaluationReport", signModel, ConnectionMissingAction.InternetConnectionPage);

            return result;
        }
        public async Task<ExchangeResult<bool>> SignEvaluationYearReport(EvaluationReportSignModel signModel)
        {
            var result = await _ExchangeService.Post<bool>(
                $"{GetBaseResource()}/SignEvaluationYearReport", signModel, ConnectionMissingAction.InternetConnectionPage);

            return result;
        }
        public async Task<ExchangeResult<bool>> SignTimesheetReport(TimesheetReportSignModel signModel)
        {
            var result = await _ExchangeService.Post<bool>(
                $"{GetBaseResource()}/SignTimesheetReport", signModel, ConnectionMissingAction.InternetConnectionPage);

            return result;
        }
        public async Task<ExchangeResult<bool>> SignEducationalReport(EvaluationReportSignModel signModel)
        {
            var result = await _ExchangeService.Post<bool>(
                $"{GetBaseResource()}/SignEducationalReport", signModel, ConnectionMissingAction.InternetConnectionPage);

            return result;
        }
        /// <summary>
        /// Both IDs go to Get as one anonymous object, and pupilReportID may be null; the result is
        /// not cached.
        /// </summary>
        public async Task<ExchangeResult<PupilReportEditModel>> EditPupilReport(int pupilID, int? pupilReportID)
        {
            var result = await _ExchangeService.Get<PupilReportEditModel>(
                $"{GetBaseResource()}/{nameof(EditPupilReport)}", new { pupilID, pupilReportID });

            return result;
        }

        /// <summary>
        /// reportTypeName is not sent to the server; it is only written into the cached list entry.
        /// Content is the saved report's ID: a null result or an ID of zero or less skips the cache
        /// update.
        /// </summary>
        public async Task<ExchangeResult<int>> SavePupilReport(string reportTypeName, PupilReportInfoModel model)
        {
            var result = await _ExchangeService.Post<int>(
                $"{GetBaseResource()}/SavePupilReport", model, ConnectionMissingAction.InternetConnectionPage);
            if (result?.Content > 0)
            {
                await SavePupilReportCache(model, result.Content, reportTypeName);
            }

            return result;
        }

        public async Task<ExchangeResult<bool>> SaveCertificatePupilComments(CertificatePupilPartSaveModel model)
        {
            var result = await _ExchangeService.Post<bool>(
                $"{GetBaseResource()}/{nameof(SaveCertificatePupilComments)}", model, ConnectionMissingAction.InternetConnectionPage);

            return result;
        }

        /// <summary>
        /// Unlike the other reads, the value is returned directly, with a two-hour span and false
        /// passed to GetCacheOrServiceValue.
        /// </summary>
        public async Task<ClassCharacteristicsData> GetClassCharacteristics(int classID)
        {
            return await CacheManager.Instance.GetCacheOrServiceValue($"{nameof(PupilReportService)}|{nameof(GetClassCharacteristics)}|{classID}",
                async () => await GetClassCharacteristicsAsync(classID), TimeSpan.FromHours(2), false);

        }

        #region Http Provider

        /// <summary>
        /// The action name is written as a literal here, so renaming the public method does not
        /// change the endpoint.
        /// </summary>
        private async Task<ExchangeResult<PupilReportData>> GetPupilReportListAsync(int pupilID)
        {
            var result = await _ExchangeService.PostAsParams<PupilReportData>(
                $"{GetBaseResource()}/GetPupilReportList", new { pupilID });

            return result;
        }

        private async Task<ExchangeResult<PupilEvaluationData>> GetPupilEvaluationListAsync(int pupilID)
        {
            var result = await _ExchangeService.PostAsParams<PupilEvaluationData>(
                $"{GetBaseResource()}/GetPupilEvaluationList", new { pupilID });

            return result;
        }
        /// <summary>
        /// The path uses nameof(GetProgressCertificate), so renaming that public method changes the
        /// endpoint called.
        /// </summary>
        private async Task<ExchangeResult<ProgressCertificateData>> GetProgressCertificateAsync(int certificateId)
        {
            var result = await _ExchangeService.Get<ProgressCertificateData>(
               $"{GetBaseResource()}/{nameof(GetProgressCertificate)}", new { certificateId });

            return result;
        }
        private async Task<ExchangeResult<ClassCharacteristicsData>> GetClassCharacteristicsAsync(int classID)
        {
            var result = await _ExchangeService.Get<ClassCharacteristicsData>(
                $"{GetBaseResource()}/GetClassCharacteristics", new { classID });

            return result;
        }

        /// <summary>
        /// id is the ID the server returned for the save. Any exception is caught and reported, so
        /// a failed cache update never makes SavePupilReportCache throw and cannot fail the save.
        /// </summary>
        private async Task SavePupilReportCache(PupilReportInfoModel model, int id, string reportTypeName)
        {
            try
            {
                IBlobCache cache = CacheManager.Instance.Cache.Value;
                // Only keys built by GetPupilReportList for this pupil are touched. The match uses
                // EndsWith, not equality, so any prefix before the key is allowed, while key
                // "…|GetPupilReportList|1" does not match the cached lists for pupils 12, 13 and 100.
                var cacheKeys = (await cache.GetAllKeys()).Where(x => x.EndsWith($"{nameof(PupilReportService)}|{nameof(GetPupilReportList)}|{model.PupilID}")).ToList();
                foreach (string key in cacheKeys)
                {
                    // Entries that read back as null or have no list are skipped without a write.
                    var cacheData = await cache.GetObject<PupilReportData>(key);

                    bool isLoad = false;
                    if (cacheData?.PupilReportList != null)
                    {
                        // An existing report means an edit: its fields are overwritten in place,
                        // and the author becomes the current user.
                        var data = cacheData.PupilReportList.FirstOrDefault(x => x.ID == id);
                        if (data != null)
                        {
                            data.Day = model.Day;
                            data.Message = model.Message;
                            data.ReportTypeID = model.ReportTypeID;
                            data.ReportTypeName = reportTypeName;
                            data.UserFullName = AccountManager.Instance.CurrentUser.FullName;
                            isLoad = true;
                        }
                        else if (model.ID <= 0)
                        {
                            // Appended only when the model was not an existing report. Example:
                            // model.ID 0 and the server returns 55, which is not in the list, so
                            // 55 is added with IsEditAllowed true. With model.ID 40 and 40 absent
                            // from the cached list, nothing changes.
                            cacheData.PupilReportList.Add(new PupilReportModel()
                            {
                                ID = id,
                                Day = model.Day,
                                Message = model.Message,
                                ReportTypeID = model.ReportTypeID,
                                ReportTypeName = reportTypeName,
                                UserFullName = AccountManager.Instance.CurrentUser.FullName,
                                IsEditAllowed = true,
                            });
                            isLoad = true;
                        }
                    }
                    // Only changed entries are written back under the same key.
                    if (isLoad)
                    {
                        await cache.InsertObject(key, cacheData);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reported to Sentry and swallowed.
                Sentry.SentrySdk.CaptureException(ex);
            }
        }
        #endregion
    }
}
