/*
 * Fetches timetables and teacher homework from the api/Timetable endpoints through an injected
 * IRestServiceClient. Each read goes through CacheManager with a string key built from the method
 * name and its arguments. The public read methods pass that key, a private fetch delegate and the
 * caller's callback to GetCacheThenServiceValue, so results arrive through the callback rather
 * than the returned Task. Saving homework posts to the server and, only on a true reply, edits
 * every cached teacher homework list so the saved lesson entry no longer appears there.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using Akavache;
using SchoolApp.Synchronization;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using SchoolApp.Shared.Extensions;
using System.Linq;
using Sentry;

namespace SchoolApp.RestService;

public class TimetableService : ITimetableService
{
    /// <summary>
    /// Sends every request; the same client serves the reads inside the cache delegates and the
    /// save post.
    /// </summary>
    private readonly IRestServiceClient _ExchangeService;

    /// <summary>
    /// Prefix joined to each endpoint name, e.g. "api/Timetable" + "/GetClassTimetable".
    /// </summary>
    private string GetBaseResource()
    {
        return "api/Timetable";
    }

    public TimetableService(IRestServiceClient exchangeService)
    {
        _ExchangeService = exchangeService;
    }

    public async Task GetClassTimetable(int classID, DateTime date, Action<List<TimetableModel>> resultMethod)
    {
        // The cache key uses the StartOfWeek(Monday) value instead of date, so any dates that map
        // to the same value share one entry; the fetch delegate still receives the unchanged date.
        var firstDateOfWeek = date.StartOfWeek(DayOfWeek.Monday);

        await CacheManager.Instance.GetCacheThenServiceValue("TimetableService|GetClassTimetable|" + classID + "|" + firstDateOfWeek.ToFormattedString(), async () => await GetClassTimetableAsync(classID, date), resultMethod);
    }

    public async Task GetPupilTimetable(int pupilID, DateTime date, Action<List<TimetableModel>> resultMethod)
    {
        var firstDateOfWeek = date.StartOfWeek(DayOfWeek.Monday);

        await CacheManager.Instance.GetCacheThenServiceValue("TimetableService|GetPupilTimetable|" + pupilID + "|" + firstDateOfWeek.ToFormattedString(), async () => await GetPupilTimetableAsync(pupilID, date), resultMethod);
    }

    public async Task GetTeacherTimetable(int teacherID, DateTime date, Action<List<TimetableModel>> resultMethod)
    {
        var firstDateOfWeek = date.StartOfWeek(DayOfWeek.Monday);

        await CacheManager.Instance.GetCacheThenServiceValue("TimetableService|GetTeacherTimetable|" + teacherID + "|" + firstDateOfWeek.ToFormattedString(), async () => await GetTeacherTimetableAsync(teacherID, date), resultMethod);
    }

    public async Task GetTeacherHomeworks(int teacherID, Action<TeacherHomeworkModel> resultMethod)
    {
        // The key has no date part and starts with the prefix that SaveTeacherHomeworkCache
        // searches for, so changing this format stops that cache update from finding it.
        await CacheManager.Instance.GetCacheThenServiceValue("TimetableService|GetTeacherHomeworks|" + teacherID, async () => await GetTeacherHomeworksAsync(teacherID), resultMethod);
    }

    public async Task<ExchangeResult<bool>> SaveTeacherHomework(TeacherHomeworkLessonSaveModel model)
    {
        var result = await _ExchangeService.Post<bool>(GetBaseResource() + "/SaveTeacherHomework", model, ConnectionMissingAction.InternetConnectionPage);
        // A null result and any Content other than true are treated alike, so the cache is edited
        // only on a confirmed save; the result is returned either way.
        if (result?.Content == true)
        {
            await SaveTeacherHomeworkCache(model);
        }
        return result;
    }

    private async Task<ExchangeResult<List<TimetableModel>>> GetClassTimetableAsync(int classID, DateTime date)
    {
        // The date is sent in the fixed month-first MM/dd/yyyy form with the invariant culture, so
        // the text does not depend on the device's locale.
        var data = new { ClassID = classID, Date = date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) };
        var result = await _ExchangeService.PostAsParams<List<TimetableModel>>(GetBaseResource() + "/GetClassTimetable", data);
        return result;
    }

    private async Task<ExchangeResult<List<TimetableModel>>> GetPupilTimetableAsync(int pupilID, DateTime date)
    {
        var data = new { PupilID = pupilID, Date = date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) };
        var result = await _ExchangeService.PostAsParams<List<TimetableModel>>(GetBaseResource() + "/GetPupilTimetable", data);
        return result;
    }

    private async Task<ExchangeResult<List<TimetableModel>>> GetTeacherTimetableAsync(int teacherID, DateTime date)
    {
        var data = new { TeacherID = teacherID, Date = date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) };
        var result = await _ExchangeService.PostAsParams<List<TimetableModel>>(GetBaseResource() + "/GetTeacherTimetable", data);
        return result;
    }

    private async Task<ExchangeResult<TeacherHomeworkModel>> GetTeacherHomeworksAsync(int teacherID)
    {
        var data = new { TeacherID = teacherID };
        var result = await _ExchangeService.Get<TeacherHomeworkModel>(GetBaseResource() + "/GetTeacherHomeworks", data);
        return result;
    }

    /// <summary>
    /// Keys are matched by substring, so the cached homework lists of every teacher are checked,
    /// not only the one who saved. An entry is dropped when its ClassLessonTimetablePupilID equals
    /// the model's. Any exception is sent to Sentry and swallowed, so a cache failure never changes
    /// what SaveTeacherHomework returns.
    /// </summary>
    private async Task SaveTeacherHomeworkCache(TeacherHomeworkLessonSaveModel model)
    {
        try
        {
            // Get all keys.
            var allKeys = await CacheManager.Instance.Cache.Value.GetAllKeys();

            // Get relevant keys.
            var relevantKeys = allKeys.Where(x => x.Contains("TimetableService|GetTeacherHomeworks|")).ToList();

            // Update relevant keys.
            foreach (var relevantKey in relevantKeys)
            {
                var value = await CacheManager.Instance.Cache.Value.GetObject<TeacherHomeworkModel>(relevantKey);
                var isChanged = false;
                if (value?.Homeworks != null)
                {
                    // Matches are gathered first and removed afterwards, because removing inside
                    // the foreach over value.Homeworks would change the collection while it is
                    // being enumerated.
                    var homeworks = new List<TeacherHomeworkLessonModel>();
                    foreach (var item in value.Homeworks)
                    {
                        if(item.ClassLessonTimetablePupilID == model.ClassLessonTimetablePupilID)
                        {
                            homeworks.Add(item);
                            isChanged = true;
                        }
                    }
                    homeworks.ForEach(x =>
                    {
                        value.Homeworks.Remove(x);
                    });
                }
                // Unchanged entries are not rewritten; a null value or null Homeworks leaves
                // isChanged false and skips the write.
                if (isChanged)
                {
                    await CacheManager.Instance.Cache.Value.InsertObject(relevantKey, value);
                }
            }
        }
        catch (Exception ex)
        {
            SentrySdk.CaptureException(ex);
        }
    }
}
