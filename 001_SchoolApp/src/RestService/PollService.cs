/*
 * Reads and updates polls on the "api/Poll" endpoints and keeps CacheManager's cached poll lists
 * in step with successful writes. The three list getters cache under keys that all begin with
 * "PollService|GetPoll", and their callbacks receive PollData from GetCacheThenServiceValue. After
 * the server confirms a save or status change with true, SavePollCache or ChangeStatusCache scans
 * every cached key with that prefix. It patches matching polls in place, so lists already cached
 * reflect the change without a new request. Failures while patching the cache are reported to
 * Sentry and do not change the server result that is returned.
 */
using SchoolApp.Base.RestService;
using System.Reactive.Linq;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;

namespace SchoolApp.RestService
{
    public class PollService : IPollService
    {
        private readonly IRestServiceClient _ExchangeService;

        private string GetBaseResource()
        {
            return "api/Poll";
        }

        public PollService(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;
        }

        public async Task GetPollList(int pupilID, Action<PollData> resultMethod)
        {
            // Pupil 5 gives the key "PollService|GetPollList|5", so each pupil has a separate
            // cached list.
            await CacheManager.Instance.GetCacheThenServiceValue($"PollService|GetPollList|{pupilID}", async () => await GetPollListAsync(pupilID), resultMethod);
        }

        public async Task GetPollTeacherList(Action<PollData> resultMethod)
        {
            // The key ends in a bare separator and carries no id, so one teacher list is cached
            // for all calls.
            await CacheManager.Instance.GetCacheThenServiceValue($"PollService|GetPollTeacherList|", async () => await GetPollTeacherListAsync(), resultMethod);
        }

        public async Task GetPollPupilList(int pupilID, Action<PollData> resultMethod)
        {
            await CacheManager.Instance.GetCacheThenServiceValue($"PollService|GetPollPupilList|{pupilID}", async () => await GetPollPupilListAsync(pupilID), resultMethod);
        }

        public async Task<ExchangeResult<bool>> SavePoll(PollSaveModel saveModel)
        {
            // InternetConnectionPage is passed as the action for a missing connection. The cache
            // is patched only when the result is non-null and its Content is true, so a null
            // result or a false answer leaves cached lists unchanged.
            var result = await _ExchangeService.Post<bool>($"{GetBaseResource()}/SavePoll", saveModel, ConnectionMissingAction.InternetConnectionPage);
            if (result?.Content ?? false)
            {
                await SavePollCache(saveModel);
            }

            return result;
        }

        public async Task<ExchangeResult<bool>> SavePollTeacher(PollSaveModel saveModel)
        {
            // Same flow as SavePoll but posting to the teacher endpoint; the cache patch still
            // runs over every poll list key, whichever list the poll came from.
            var result = await _ExchangeService.Post<bool>($"{GetBaseResource()}/SavePollTeacher", saveModel, ConnectionMissingAction.InternetConnectionPage);
            if (result?.Content ?? false)
            {
                await SavePollCache(saveModel);
            }

            return result;
        }

        public async Task<ExchangeResult<bool>> SavePollPupil(PollSaveModel saveModel)
        {
            var result = await _ExchangeService.Post<bool>($"{GetBaseResource()}/SavePollPupil", saveModel, ConnectionMissingAction.InternetConnectionPage);
            if (result?.Content ?? false)
            {
                await SavePollCache(saveModel);
            }

            return result;
        }

        public async Task<ExchangeResult<bool>> ChangeStatus(int pollId)
        {
            // Sends pollId as a parameter and, on a true answer, marks that poll received in every
            // cached list.
            var result = await _ExchangeService.PostAsParams<bool>($"{GetBaseResource()}/ChangeStatus", new { pollId = pollId });
            if (result?.Content ?? false)
            {
                await ChangeStatusCache(pollId);
            }

            return result;
        }

        private async Task<ExchangeResult<PollData>> GetPollListAsync(int pupilID)
        {
            return await _ExchangeService.PostAsParams<PollData>($"{GetBaseResource()}/GetPollList", new { pupilID });
        }

        private async Task<ExchangeResult<PollData>> GetPollTeacherListAsync()
        {
            return await _ExchangeService.PostAsParams<PollData>($"{GetBaseResource()}/GetPollTeacherList", new { });
        }

        private async Task<ExchangeResult<PollData>> GetPollPupilListAsync(int pupilID)
        {
            return await _ExchangeService.PostAsParams<PollData>($"{GetBaseResource()}/GetPollPupilList", new { pupilID });
        }

        private async Task ChangeStatusCache(int pollId)
        {
            try
            {
                // GetAllKeys returns every cache key, and the substring filter picks the
                // GetPollList, GetPollTeacherList and GetPollPupilList entries for all pupils.
                var keys = (await CacheManager.Instance.Cache.Value.GetAllKeys()).Where(x => x.Contains("PollService|GetPoll")).ToList();
                foreach (var key in keys)
                {
                    var data = await CacheManager.Instance.Cache.Value.GetObject<PollData>(key);
                    var result = false;
                    if (data?.PollList != null)
                    {
                        foreach (var item in data.PollList)
                        {
                            if (item.PollID == pollId)
                            {
                                item.IsReceived = true;
                                result = true;
                            }
                        }
                    }
                    // Writes the object back only when a poll matched, leaving unrelated entries
                    // untouched.
                    if (result)
                        await CacheManager.Instance.Cache.Value.InsertObject(key, data);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are captured and swallowed, so ChangeStatus still returns the server
                // result even if the cache patch fails.
                Sentry.SentrySdk.CaptureException(ex);
            }
        }

        private async Task SavePollCache(PollSaveModel saveModel)
        {
            try
            {
                var keys = (await CacheManager.Instance.Cache.Value.GetAllKeys()).Where(x => x.Contains("PollService|GetPoll")).ToList();
                foreach (var key in keys)
                {
                    var data = await CacheManager.Instance.Cache.Value.GetObject<PollData>(key);
                    var result = false;
                    if (data?.PollList != null)
                    {
                        foreach (var item in data.PollList)
                        {
                            if (item.PollID == saveModel.PollID)
                            {
                                foreach (var question in saveModel.QuestionList)
                                {
                                    // Questions are matched by QuestionID against the saved
                                    // PollQuestionID; saved questions with no match in the cached
                                    // poll are skipped.
                                    var source = item.QuestionList.FirstOrDefault(x => x.QuestionID == question.PollQuestionID);
                                    if (source != null)
                                    {
                                        source.SelectedCustomText = question.SelectedCustomText;
                                        source.SelectedAnswers = question.SelectedAnswers;
                                    }
                                }

                                // Completion is computed from the saved questions only: each one
                                // needs at least one selected answer or non-empty custom text, and
                                // an empty QuestionList makes All return true.
                                item.IsCompleted = saveModel.QuestionList.All(x => x.SelectedAnswers.Any() || !string.IsNullOrEmpty(x.SelectedCustomText));
                                result = true;
                            }
                        }
                    }
                    if (result)
                        await CacheManager.Instance.Cache.Value.InsertObject(key, data);
                }
            }
            catch (Exception ex)
            {
                Sentry.SentrySdk.CaptureException(ex);
            }
        }
    }
}
