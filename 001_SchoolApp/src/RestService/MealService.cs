/*
 * Client for the api/Meal endpoints. Reads go through CacheManager under keys built from
 * "MealService|", the method name and its arguments. Weekly menu keys use the Monday-anchored week
 * start, while the request still sends the exact date. The cache manager is used in three modes:
 * cache-or-service with a time span, service-or-cache, and cache-then-service with a callback.
 * SaveMenuPupilEdit posts the edited selections and, on success, patches the cached
 * GetMenuPupilForEdit entries for that pupil and week, so later cache reads reflect the save. That
 * patch depends on the key format in GetMenuPupilForEdit staying in step with the search pattern
 * in SaveMenuPupilEditCache.
 */
using System;
using System.Reactive.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Akavache;
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Extensions;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;

namespace SchoolApp.RestService
{
    public class MealService : IMealService
    {
        readonly IRestServiceClient _ExchangeService;

        string GetBaseResource()
        {
            return "api/Meal";
        }

        public MealService(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;
        }

        /// <summary>
        /// Cached per pupil. An eight-hour span is passed to the cache manager, whereas
        /// GetMealCatalog passes four hours.
        /// </summary>
        public async Task<List<MealGroupTypeSimpleModel>> GetPupilMealGroupWithTypes(int pupilId)
        {
            return await CacheManager.Instance.GetCacheOrServiceValue($"MealService|GetPupilMealGroupWithTypes|{pupilId.ToString()}", async () =>
            {
                return await GetPupilMealGroupWithTypesAsync(pupilId);
            }, TimeSpan.FromHours(8));
        }

        public async Task<MenuPupilStatisticsModel> GetMenuStatistics(int pupilId)
        {
            return await CacheManager.Instance.GetServiceOrCacheValue($"MealService|GetMenuStatistics|{pupilId.ToString()}", async () =>
            {
                return await GetMenuStatisticsAsync(pupilId);
            });
        }

        /// <summary>
        /// The key includes both the pupil and the month, so each month's statistics for a pupil
        /// get their own entry.
        /// </summary>
        public async Task<MenuPupilMonthStatisticsModel> GetMenuMonthStatistics(int pupilID, int? selectedMonthID)
        {
            return await CacheManager.Instance.GetServiceOrCacheValue($"MealService|GetMenuMonthStatistics|{pupilID.ToString()}|{selectedMonthID.ToString()}", async () =>
            {
                return await GetMenuMonthStatisticsAsync(pupilID, selectedMonthID);
            });
        }

        public async Task<MealCatalogData> GetMealCatalog()
        {
            return await CacheManager.Instance.GetCacheOrServiceValue($"MealService|GetMealCatalog", async () =>
            {
                return await GetMealCatalogAsync();
            }, TimeSpan.FromHours(4));
        }

        public async Task GetMenuPupilOverview(int classId, DateTime date, bool getLimit, Action<List<MenuPupilOverviewModel>> resultMethod)
        {
            // Only the key uses the week-start date. Dates that StartOfWeek maps to the same value
            // therefore share one entry, even though the request still carries the exact date.
            var primaryDate = date.StartOfWeek(DayOfWeek.Monday);
            await CacheManager.Instance.GetCacheThenServiceValue($"MealService|GetMenuPupilOverview|{classId.ToString()}|{primaryDate.ToFormattedString()}|{getLimit.ToString()}", async () =>
            {
                return await GetMenuPupilOverviewAsync(classId, date, getLimit);
            }, resultMethod);
        }

        public async Task GetMenuPupilForEdit(int pupilId, DateTime date, bool getLimit, Action<MenuPupilSelectedModel> resultMethod)
        {
            var primaryDate = date.StartOfWeek(DayOfWeek.Monday);
            // This key format, without the trailing getLimit segment, is the pattern
            // SaveMenuPupilEditCache searches for. Changing either side breaks the cache patch
            // after a save.
            await CacheManager.Instance.GetCacheThenServiceValue($"MealService|GetMenuPupilForEdit|{pupilId.ToString()}|{primaryDate.ToFormattedString()}|{getLimit.ToString()}", async () =>
            {
                return await GetMenuPupilForEditAsync(pupilId, date, getLimit);
            }, resultMethod);
        }

        public async Task GetMenuPosterPupil(int pupilId, DateTime date, Action<MenuPosterPupilModel> resultMethod)
        {
            var primaryDate = date.StartOfWeek(DayOfWeek.Monday);
            await CacheManager.Instance.GetCacheThenServiceValue($"MealService|GetMenuPosterPupil|{pupilId.ToString()}|{primaryDate.ToFormattedString()}", async () =>
            {
                return await GetMenuPosterPupilAsync(pupilId, date);
            }, resultMethod);
        }

        private async Task<ExchangeResult<List<MealGroupTypeSimpleModel>>> GetPupilMealGroupWithTypesAsync(int pupilId)
        {
            return await _ExchangeService.PostAsParams<List<MealGroupTypeSimpleModel>>($"{GetBaseResource()}/GetPupilMealGroupWithTypes", new { pupilId });
        }

        private async Task<ExchangeResult<MenuPupilStatisticsModel>> GetMenuStatisticsAsync(int pupilID)
        {
            return await _ExchangeService.Get<MenuPupilStatisticsModel>($"{GetBaseResource()}/GetMenuStatistics", new { pupilID });
        }

        private async Task<ExchangeResult<MenuPupilMonthStatisticsModel>> GetMenuMonthStatisticsAsync(int pupilID, int? selectedMonthID)
        {
            return await _ExchangeService.Get<MenuPupilMonthStatisticsModel>($"{GetBaseResource()}/GetMenuMonthStatistics", new { pupilID, selectedMonthID });
        }

        private async Task<ExchangeResult<MealCatalogData>> GetMealCatalogAsync()
        {
            return await _ExchangeService.Get<MealCatalogData>($"{GetBaseResource()}/GetMealCatalog", new { });
        }

        private async Task<ExchangeResult<MenuPupilSelectedModel>> GetMenuPupilForEditAsync(int pupilId, DateTime date, bool getLimit)
        {
            // The date is formatted month-first with a four-digit year under the invariant
            // culture, so the server receives the same format whatever the device's locale.
            return await _ExchangeService.PostAsParams<MenuPupilSelectedModel>($"{GetBaseResource()}/GetMenuPupilForEdit", new { pupilId, date = date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture), getLimit });
        }

        private async Task<ExchangeResult<MenuPosterPupilModel>> GetMenuPosterPupilAsync(int pupilId, DateTime date)
        {
            return await _ExchangeService.Get<MenuPosterPupilModel>($"{GetBaseResource()}/GetMenuPosterPupil", new { pupilId, date = date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) });
        }

        /// <summary>
        /// Unlike the reads, this sends one MenuPupilEditSaveModel body with Post, not named
        /// parameters, and shows the internet connection page when offline.
        /// </summary>
        public async Task<ExchangeResult<bool>> SaveMenuPupilEdit(List<MenuEditModel> models, int pupilId, DateTime date, bool copyOrdersToEndMonth)
        {
            var parameter = new MenuPupilEditSaveModel
            {
                PupilId = pupilId,
                DateString = date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture),
                CopyOrdersToEndMonth = copyOrdersToEndMonth,
                Models = models
            };
            var result = await _ExchangeService.Post<bool>($"{GetBaseResource()}/SaveMenuPupilEdit", parameter, ConnectionMissingAction.InternetConnectionPage);
            // A null result or a false Content skips the cache patch, so the cache changes only
            // after the server confirms the save.
            if (result?.Content ?? false)
            {
                await SaveMenuPupilEditCache(models, pupilId, date);
            }

            // The result is returned unchanged even if the cache patch failed, because that method
            // swallows its own exceptions.
            return result;
        }

        private async Task<ExchangeResult<List<MenuPupilOverviewModel>>> GetMenuPupilOverviewAsync(int classId, DateTime date, bool getLimit)
        {
            return await _ExchangeService.PostAsParams<List<MenuPupilOverviewModel>>($"{GetBaseResource()}/GetMenuPupilOverview", new { classId, date = date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture), getLimit });
        }

        /// <summary>
        /// Rewrites the cached edit entries in place instead of evicting them. models is treated as
        /// the complete selection for the week: every cached slot either matches a model or is
        /// cleared.
        /// </summary>
        private async Task SaveMenuPupilEditCache(List<MenuEditModel> models, int pupilId, DateTime date)
        {
            try
            {
                var service = CacheManager.Instance.Cache.Value;
                var cacheDate = date.StartOfWeek(DayOfWeek.Monday);
                // GetAllKeys, GetObject and InsertObject are Akavache observables, awaited through
                // System.Reactive.Linq. Contains instead of equality catches the entries for both
                // getLimit values. The "|" after the pupil id keeps pupil 1 from matching pupil
                // 12.
                var keys = (await service.GetAllKeys()).Where((x) => x.Contains($"MealService|GetMenuPupilForEdit|{pupilId.ToString()}|{cacheDate.ToFormattedString()}")).ToList();
                foreach (string key in keys)
                {
                    var menuPupilEdit = await service.GetObject<MenuPupilSelectedModel>(key);
                    bool hasSave = false;
                    if (menuPupilEdit?.MenuPupilModels != null)
                    {
                        foreach (var menuPupil in menuPupilEdit.MenuPupilModels)
                        {
                            // A slot matches on both Date and MenuGroupTimeID. For example, if the
                            // cache holds two slots on one day and models has only the first, with
                            // Amount 2, the first becomes Amount 2 and selected, and the second
                            // becomes Amount 0 and unselected.
                            var selectedMenu = models.FirstOrDefault((x) => x.Date == menuPupil.Date && x.MenuGroupTimeID == menuPupil.MenuGroupTimeID);
                            if (selectedMenu != null)
                            {
                                menuPupil.Amount = selectedMenu.Amount;
                                menuPupil.IsSelected = true;
                            }
                            else
                            {
                                menuPupil.Amount = 0;
                                menuPupil.IsSelected = false;
                            }
                        }
                        // Set whenever the entry has a slot list, even an empty one, so that entry
                        // is written back even if no slot changed.
                        hasSave = true;
                    }

                    if (hasSave)
                    {
                        await service.InsertObject(key, menuPupilEdit);
                    }
                }
            }
            catch (Exception e)
            {
                // Failures go to Sentry and are not rethrown, so a cache problem never fails a
                // save the server has already accepted.
                Sentry.SentrySdk.CaptureException(e);
            }
        }
    }
}
