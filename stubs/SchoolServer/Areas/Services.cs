// Stand-in for the school web API the app calls: meals, school services and payments.
// The records below are this area's part of the server's data (Store), read from seed.json and
// seed.services.json; Map adds the area's endpoints.
// The menu repeats every week (each dish has its day of the week). The dated records (orders,
// services, payments) and the school's menu period are written for the week of SeedWeek; at start
// they move by whole weeks to the current week, so the data stays current on any date.
using System.Globalization;
using Newtonsoft.Json;
using SchoolApp.Shared.Extensions;
using SchoolApp.Shared.Models;
using static SchoolServer.Api;

namespace SchoolServer;

public partial class Store
{
    public List<PaymentRecord> PupilPayments { get; set; } = new();
    public List<PaymentBalanceRecord> PaymentBalances { get; set; } = new();
    public List<SchoolServiceRecord> SchoolServices { get; set; } = new();
    public MealSettingsRecord MealSettings { get; set; } = new();
    public List<MealGroupRecord> MealGroups { get; set; } = new();
    public List<DishRecord> Dishes { get; set; } = new();
    public List<MealOrderRecord> MealOrders { get; set; } = new();
    public DateTime SeedWeek { get; set; }
}

public static class ServicesApi
{
    public static void Map(WebApplication app, Store store)
    {
        lock (store.Sync)
        {
            var shift = DateTime.Today.StartOfWeek(DayOfWeek.Monday) - store.SeedWeek.StartOfWeek(DayOfWeek.Monday);
            store.MealOrders.ForEach(x => x.Date += shift);
            store.PupilPayments.ForEach(x => { x.Date += shift; x.PaidDate += shift; });
            store.SchoolServices.ForEach(x => { x.StartDate += shift; x.EndDate += shift; });
            var period = store.School.MenuPeriod;
            if (period != null)
            {
                period.Start += shift;
                period.End += shift;
            }
        }

        // The pupil a request names, when the acting user may see it; 0 names the acting pupil itself.
        PersonRecord Pupil(HttpContext c, int pupilID)
        {
            var user = store.ActingUser(c);
            return store.PupilsOf(user).FirstOrDefault(x => x.ID == pupilID || (pupilID == 0 && user.UserType == UserGroupType.Pupil));
        }

        #region api/Meal, api/Menu

        var settings = store.MealSettings;
        List<DateTime> WeekDays(DateTime date) => Enumerable.Range(0, 7).Select(x => date.StartOfWeek(DayOfWeek.Monday).AddDays(x)).ToList();
        DateTime FirstEditableDay()
        {
            var timetable = store.School.SchoolSettings.TimetableSettings;
            return DateTime.Today.GetMenuFirstEditableDay(new TimeSpan(15, 0, 0), true, true, timetable.TimetableLastDay, timetable.WorkDays);
        }
        Tuple<DateTime, DateTime> MenuPeriod(bool getLimit) =>
            getLimit && store.School.MenuPeriod != null ? Tuple.Create(store.School.MenuPeriod.Start, store.School.MenuPeriod.End) : null;
        // The dishes served on a day, with the group they belong to.
        IEnumerable<(DishRecord Dish, MealGroupRecord Group)> Menu(DateTime day) =>
            store.Dishes.Where(x => x.DayOfWeek == day.DayOfWeek).Select(x => (x, store.MealGroups.First(g => g.Types.Any(t => t.ID == x.TypeID))));
        IEnumerable<MealOrderRecord> Orders(IEnumerable<int> pupilIDs, DateTime day) =>
            store.MealOrders.Where(x => pupilIDs.Contains(x.PupilID) && x.Date == day.Date);

        app.MapPost("api/Meal/GetPupilMealGroupWithTypes", (HttpContext c, int pupilId) =>
        {
            lock (store.Sync)
            {
                return Json(store.MealGroups.SelectMany(g => g.Types.Select(t => new MealGroupTypeSimpleModel { MealGroupID = g.ID, MealGroupName = g.Name, MealGroupTypeID = t.ID, MealGroupTypeName = t.Name, OneTimePayment = g.OneTimePayment })).ToList());
            }
        }).RequireAuthorization();

        app.MapPost("api/Meal/GetMenuPupilForEdit", (HttpContext c, int pupilId, DateTime date, bool getLimit) =>
        {
            lock (store.Sync)
            {
                var pupil = Pupil(c, pupilId);
                if (pupil == null)
                {
                    return Results.StatusCode(403);
                }
                return Json(new MenuPupilSelectedModel
                {
                    MenuPupilModels = WeekDays(date).SelectMany(day => Menu(day).Select(m =>
                    {
                        var order = Orders(new[] { pupil.ID }, day).FirstOrDefault(x => x.DishID == m.Dish.ID);
                        return new MenuPupilEditModel { MenuGroupID = m.Group.ID, MenuGroupTypeID = m.Dish.TypeID, MenuGroupTimeID = m.Dish.ID, Name = m.Dish.Name, Date = day, IsSelected = order != null, Amount = order?.Amount ?? 0, Price = m.Dish.Price, MealDictionary = m.Dish.Dictionary };
                    })).ToList(),
                    MenuFirstEditableDay = FirstEditableDay(),
                    ShowPrice = settings.ShowPrice,
                    AllowMultiple = settings.AllowMultiple,
                    AllowDuplicate = settings.AllowDuplicate,
                    Currency = settings.Currency,
                    ShowCatalog = settings.ShowCatalog,
                    MenuPeriod = MenuPeriod(getLimit),
                });
            }
        }).RequireAuthorization();

        app.MapPost("api/Meal/SaveMenuPupilEdit", async (HttpContext c) =>
        {
            var model = await Body<MenuPupilEditSaveModel>(c.Request);
            lock (store.Sync)
            {
                var pupil = Pupil(c, model?.PupilId ?? -1);
                if (pupil == null || !DateTime.TryParseExact(model.DateString, "MM/dd/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                {
                    return Json(false);
                }
                // The week's orders are replaced by the ones sent; days before the first editable
                // day can no longer change.
                var week = WeekDays(date);
                var old = store.MealOrders.Where(x => x.PupilID == pupil.ID && week.Contains(x.Date)).ToList();
                var sent = (model.Models ?? new()).Where(x => week.Contains(x.Date.Date)).Select(x => new MealOrderRecord { PupilID = pupil.ID, Date = x.Date.Date, DishID = x.MenuGroupTimeID, Amount = Math.Max(x.Amount, 1) }).ToList();
                var changed = old.Where(o => !sent.Any(s => s.Date == o.Date && s.DishID == o.DishID && s.Amount == o.Amount))
                    .Concat(sent.Where(s => !old.Any(o => s.Date == o.Date && s.DishID == o.DishID && s.Amount == o.Amount)));
                if (changed.Any(x => x.Date < FirstEditableDay()) || sent.Any(s => !Menu(s.Date).Any(m => m.Dish.ID == s.DishID)))
                {
                    return Json(false);
                }
                store.MealOrders.RemoveAll(old.Contains);
                store.MealOrders.AddRange(sent);
                return Json(true);
            }
        }).RequireAuthorization();

        app.MapPost("api/Meal/GetMenuPupilOverview", (HttpContext c, int classId, DateTime date, bool getLimit) =>
        {
            lock (store.Sync)
            {
                var pupilIDs = store.PupilsOf(store.ActingUser(c)).Any(x => x.ClassID == classId) ? store.Pupils.Where(x => x.ClassID == classId).Select(x => x.ID).ToList() : new List<int>();
                var list = WeekDays(date).SelectMany(day => Menu(day).Select(m => new MenuPupilOverviewModel { MenuGroupID = m.Group.ID, MenuGroupTypeID = m.Dish.TypeID, MenuGroupTimeID = m.Dish.ID, Name = m.Dish.Name, Date = day, Count = Orders(pupilIDs, day).Where(x => x.DishID == m.Dish.ID).Sum(x => x.Amount) })).ToList();
                if (list.Any())
                {
                    list[0].MenuPeriod = MenuPeriod(getLimit);
                }
                return Json(list);
            }
        }).RequireAuthorization();

        app.MapGet("api/Menu/GetMenuClassOverviewByDay", (HttpContext c, int classId, DateTime date) =>
        {
            lock (store.Sync)
            {
                var pupils = store.PupilsOf(store.ActingUser(c)).Any(x => x.ClassID == classId) ? store.Pupils.Where(x => x.ClassID == classId).ToList() : new List<PersonRecord>();
                var orders = Orders(pupils.Select(x => x.ID), date).ToList();
                return Json(new MenuClassOverviewModel
                {
                    Groups = store.MealGroups.Select(g => new MenuOverviewGroupModel
                    {
                        GroupName = g.Name,
                        Types = Menu(date).Where(m => m.Group == g && orders.Any(o => o.DishID == m.Dish.ID)).Select(m => new MenuOverviewTypeModel
                        {
                            MealGroupTypeName = g.Types.First(t => t.ID == m.Dish.TypeID).Name,
                            GroupTypeName = m.Dish.Name,
                            PupilFullNames = orders.Where(o => o.DishID == m.Dish.ID).Select(o => pupils.First(p => p.ID == o.PupilID).FullName).ToList(),
                        }).ToList(),
                    }).Where(g => g.Types.Any()).ToList(),
                });
            }
        }).RequireAuthorization();

        app.MapGet("api/Meal/GetMenuStatistics", (HttpContext c, int pupilID) =>
        {
            lock (store.Sync)
            {
                var pupil = Pupil(c, pupilID);
                if (pupil == null)
                {
                    return Results.StatusCode(403);
                }
                // Per month and meal group: the meals ordered and what they cost.
                var orders = store.MealOrders.Where(x => x.PupilID == pupil.ID).Select(x => (Order: x, Dish: store.Dishes.First(d => d.ID == x.DishID))).ToList();
                return Json(new MenuPupilStatisticsModel
                {
                    PupilID = pupil.ID,
                    Months = orders.GroupBy(x => new DateTime(x.Order.Date.Year, x.Order.Date.Month, 1)).OrderBy(x => x.Key).Select(m => new MenuPupilStatisticsMonthModel
                    {
                        Name = m.Key.ToString("MMMM yyyy", CultureInfo.InvariantCulture),
                        Groups = m.GroupBy(x => store.MealGroups.First(g => g.Types.Any(t => t.ID == x.Dish.TypeID)).Name)
                            .Select(g => new MenuPupilStatisticsGroupModel { Name = g.Key, Amount = $"{g.Sum(x => x.Order.Amount)} x, {g.Sum(x => x.Order.Amount * x.Dish.Price):0.##} {settings.Currency}" }).ToList(),
                    }).ToList(),
                });
            }
        }).RequireAuthorization();

        app.MapGet("api/Meal/GetMealCatalog", () =>
        {
            lock (store.Sync)
            {
                return Json(new MealCatalogData
                {
                    Meals = store.Dishes.GroupBy(x => x.Name).Select(x => x.First()).Select(x => new MealCatalogModel
                    {
                        Name = x.Name,
                        Ingredients = string.Join(", ", x.Dictionary?.Ingredients?.Select(i => i.Name) ?? new List<string>()),
                        Allergens = string.Join(", ", x.Dictionary?.Ingredients?.Where(i => i.IsAllergen).Select(i => i.Name) ?? new List<string>()),
                        Weight = x.Dictionary?.WeightValue,
                        Caloric = x.Dictionary?.CaloricValue,
                        Nutrients = x.Dictionary?.Nutrients,
                    }).ToList(),
                });
            }
        }).RequireAuthorization();

        app.MapGet("api/Meal/GetMenuPosterPupil", (HttpContext c, int pupilId, DateTime date) =>
        {
            lock (store.Sync)
            {
                var pupil = Pupil(c, pupilId);
                if (pupil == null)
                {
                    return Results.StatusCode(403);
                }
                // The meals served for the week's orders, one purchase a day at the canteen's
                // serving time, paid with the pupil's code.
                return Json(new MenuPosterPupilModel
                {
                    Currency = settings.Currency,
                    PersonCode = pupil.PersonCode,
                    MenuPupilModels = WeekDays(date).Select(day => Orders(new[] { pupil.ID }, day).Select(o => (Order: o, Dish: store.Dishes.First(d => d.ID == o.DishID))).ToList())
                        .Where(x => x.Any()).Select(x => new MenuPosterPupilTransactionModel
                        {
                            Day = x[0].Order.Date + settings.ServingTime,
                            TotalAmount = x.Sum(o => o.Order.Amount * o.Dish.Price),
                            Products = x.Select(o => new MenuPosterPupilProductModel { Name = o.Dish.Name, TotalAmount = o.Order.Amount * o.Dish.Price }).ToList(),
                        }).ToList(),
                });
            }
        }).RequireAuthorization();

        #endregion

        #region api/SchoolService

        app.MapGet("api/SchoolService/GetSchoolServicesList", (HttpContext c, int pupilID) =>
        {
            lock (store.Sync)
            {
                var pupil = Pupil(c, pupilID);
                if (pupil == null)
                {
                    return Results.StatusCode(403);
                }
                return Json(new SchoolServiceData
                {
                    Currency = settings.Currency,
                    SchoolServices = store.SchoolServices.Where(x => !x.ClassIDs.Any() || x.ClassIDs.Contains(pupil.ClassID)).Select(x => new SchoolServiceModel
                    {
                        ID = x.ID,
                        Name = x.Name,
                        Description = x.Description,
                        StartDate = x.StartDate,
                        EndDate = x.EndDate,
                        SelectionType = x.SelectionType,
                        Options = x.Options.Select(o => new SchoolServiceOptionModel { ID = o.ID, Name = o.Name, Description = o.Description, Price = o.Price, IsSelected = x.Orders.Any(p => p.PupilID == pupil.ID && p.OptionIDs.Contains(o.ID)) }).ToList(),
                    }).ToList(),
                });
            }
        }).RequireAuthorization();

        app.MapPost("api/SchoolService/SaveOrderOptions", async (HttpContext c) =>
        {
            var model = await Body<SchoolServiceSaveOrderOptionsModel>(c.Request);
            lock (store.Sync)
            {
                var pupil = Pupil(c, model?.PupilID ?? -1);
                var service = store.SchoolServices.FirstOrDefault(x => x.ID == model?.SchoolServiceID && (!x.ClassIDs.Any() || x.ClassIDs.Contains(pupil?.ClassID ?? 0)));
                var options = model?.SchoolServiceOptionIDs ?? new();
                // Only a running service takes orders; a single-choice service takes one option.
                if (pupil == null || service == null || DateTime.Today < service.StartDate || DateTime.Today > service.EndDate
                    || options.Except(service.Options.Select(x => x.ID)).Any() || (service.SelectionType == SchoolServiceSelectionType.One && options.Count > 1))
                {
                    return Json(false);
                }
                service.Orders.RemoveAll(x => x.PupilID == pupil.ID);
                service.Orders.Add(new ServiceOrderRecord { PupilID = pupil.ID, OptionIDs = options.Distinct().ToList() });
                var user = store.ActingUser(c);
                if (!service.ViewedBy.Contains(user.ID))
                {
                    service.ViewedBy.Add(user.ID);
                }
                return Json(true);
            }
        }).RequireAuthorization();

        #endregion

        #region api/PupilPayment, api/PupilPayment2

        PupilPaymentReviewStatusModel Reviewed(HttpContext c, IEnumerable<PaymentRecord> payments)
        {
            var user = store.ActingUser(c);
            var notViewed = payments.Where(x => !x.ViewedBy.Contains(user.ID)).ToList();
            notViewed.ForEach(x => x.ViewedBy.Add(user.ID));
            return new PupilPaymentReviewStatusModel { RefreshNotifications = notViewed.Any() };
        }

        // A payment of the acting user's pupils, for a comment.
        async Task<IResult> Comment(HttpContext c)
        {
            var model = await Body<PupilPaymentSaveModel>(c.Request);
            lock (store.Sync)
            {
                var pupilIDs = store.PupilsOf(store.ActingUser(c)).Select(x => x.ID);
                var payment = store.PupilPayments.FirstOrDefault(x => x.ID == model?.ID && pupilIDs.Contains(x.PupilID));
                if (payment == null)
                {
                    return Json(false);
                }
                payment.Comment = model.Comment;
                return Json(true);
            }
        }

        app.MapPost("api/PupilPayment/GetPupilPaymentList", (HttpContext c, int pupilID) =>
        {
            lock (store.Sync)
            {
                var pupil = Pupil(c, pupilID);
                if (pupil == null)
                {
                    return Results.StatusCode(403);
                }
                var payments = store.PupilPayments.Where(x => x.PupilID == pupil.ID).ToList();
                return Json(new PupilPaymentData
                {
                    Currency = settings.Currency,
                    Percentage = "%",
                    PaymentDetails = settings.PaymentDetails,
                    PaymentID = pupil.PersonCode,
                    Balance = payments.Sum(x => (x.PaidAmount ?? 0) - x.Amount),
                    PupilPayments = payments.Select(x => new PupilPaymentInfo
                    {
                        ID = x.ID,
                        PupilID = x.PupilID,
                        Name = x.Description,
                        LastDate = x.Date,
                        RequiredAmount = x.Amount,
                        CalculatedTotal = x.Amount,
                        PaidAmount = x.PaidAmount,
                        PaidDate = x.PaidDate,
                        IsWayForPay = x.IsWayForPay,
                        Comment = x.Comment,
                    }).ToList(),
                });
            }
        }).RequireAuthorization();

        app.MapPost("api/PupilPayment/AllPaymentReviewed", (HttpContext c, int pupilID) =>
        {
            lock (store.Sync)
            {
                var pupil = Pupil(c, pupilID);
                return pupil == null ? Results.StatusCode(403) : Json(Reviewed(c, store.PupilPayments.Where(x => x.PupilID == pupil.ID)));
            }
        }).RequireAuthorization();

        app.MapPost("api/PupilPayment/AddPupilPaymentComment", (Delegate)Comment).RequireAuthorization();
        app.MapPost("api/PupilPayment2/AddPupilPaymentOutcomeComment", (Delegate)Comment).RequireAuthorization();

        app.MapPost("api/PupilPayment2/GetPupilPaymentList", (HttpContext c, int pupilID) =>
        {
            lock (store.Sync)
            {
                var pupil = Pupil(c, pupilID);
                if (pupil == null)
                {
                    return Results.StatusCode(403);
                }
                var user = store.ActingUser(c);
                return Json(new PupilPayment2Data
                {
                    Currency = settings.Currency,
                    Percentage = "%",
                    PaymentDetails = settings.PaymentDetails,
                    PaymentID = pupil.PersonCode,
                    // One balance an account: its charges (outcome) and what was paid (income).
                    PupilPaymentBalanceList = store.PaymentBalances.Select(b => (Balance: b, Payments: store.PupilPayments.Where(x => x.PupilID == pupil.ID && x.BalanceID == b.ID).ToList()))
                        .Where(x => x.Payments.Any()).Select(x => new PupilPaymentBalanceInfo
                        {
                            ID = x.Balance.ID,
                            Name = x.Balance.Name,
                            Details = x.Balance.Details,
                            IsWayForPay = x.Payments.Any(p => p.IsWayForPay && p.PaidDate == null),
                            Balance = x.Payments.Where(p => p.Date <= DateTime.Today).Sum(p => (p.PaidAmount ?? 0) - p.Amount),
                            EndDateBalance = x.Payments.Sum(p => (p.PaidAmount ?? 0) - p.Amount),
                            NumberOfNotViewedPupilPayments = x.Payments.Count(p => !p.ViewedBy.Contains(user.ID)),
                            PupilPayments = x.Payments.Select(p => (PupilPaymentBaseInfo)new PupilPaymentOutcomeInfo { ID = p.ID, Name = p.Description, Date = p.Date, Amount = p.Amount, CalculatedTotal = p.Amount, PupilPaymentBalanceID = p.BalanceID, Comment = p.Comment })
                                .Concat(x.Payments.Where(p => p.PaidDate != null).Select(p => new PupilPaymentIncomeInfo { ID = p.ID, Name = p.Description, Date = p.PaidDate.Value, Amount = p.PaidAmount ?? 0, PupilPaymentBalanceID = p.BalanceID })).ToList(),
                        }).ToList(),
                });
            }
        }).RequireAuthorization();

        app.MapPost("api/PupilPayment2/PaymentBalanceReviewed", (HttpContext c, int balanceID, int pupilID) =>
        {
            lock (store.Sync)
            {
                var pupil = Pupil(c, pupilID);
                return pupil == null ? Results.StatusCode(403) : Json(Reviewed(c, store.PupilPayments.Where(x => x.PupilID == pupil.ID && x.BalanceID == balanceID)));
            }
        }).RequireAuthorization();

        #endregion
    }
}

public class PaymentRecord
{
    public int ID { get; set; }
    public int PupilID { get; set; }
    public int BalanceID { get; set; }
    public decimal Amount { get; set; }
    /// <summary>
    /// The day the payment is due.
    /// </summary>
    public DateTime Date { get; set; }
    public string Description { get; set; }
    public decimal? PaidAmount { get; set; }
    public DateTime? PaidDate { get; set; }
    /// <summary>
    /// Can be paid online (the pay link of the web portal).
    /// </summary>
    public bool IsWayForPay { get; set; }
    public string Comment { get; set; }
    public List<string> ViewedBy { get; set; } = new();
}

/// <summary>
/// An account a pupil pays into (meals, trips...), shown as one balance in the app's second payment screen.
/// </summary>
public class PaymentBalanceRecord
{
    public int ID { get; set; }
    public string Name { get; set; }
    public string Details { get; set; }
}

public class SchoolServiceRecord
{
    public int ID { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public SchoolServiceSelectionType SelectionType { get; set; }
    public List<SchoolServiceOptionModel> Options { get; set; } = new();
    public List<ServiceOrderRecord> Orders { get; set; } = new();
    /// <summary>
    /// Empty for all classes.
    /// </summary>
    public List<int> ClassIDs { get; set; } = new();
    public List<string> ViewedBy { get; set; } = new();
}

public class ServiceOrderRecord
{
    public int PupilID { get; set; }
    public List<int> OptionIDs { get; set; } = new();
}

public class MealSettingsRecord
{
    public string Currency { get; set; }
    public bool ShowPrice { get; set; }
    public bool AllowMultiple { get; set; }
    public bool AllowDuplicate { get; set; }
    public bool ShowCatalog { get; set; }
    public TimeSpan ServingTime { get; set; }
    /// <summary>
    /// The school's bank details for payments.
    /// </summary>
    public string PaymentDetails { get; set; }
}

public class MealGroupRecord
{
    public int ID { get; set; }
    public string Name { get; set; }
    public int OneTimePayment { get; set; }
    public List<SimpleModel> Types { get; set; } = new();
}

/// <summary>
/// A dish of the weekly menu: served every week on its day, in one type (of one meal group).
/// </summary>
public class DishRecord
{
    public int ID { get; set; }
    public int TypeID { get; set; }
    public DayOfWeek DayOfWeek { get; set; }
    public string Name { get; set; }
    public decimal Price { get; set; }
    public MealDictionaryModel Dictionary { get; set; }
}

public class MealOrderRecord
{
    public int PupilID { get; set; }
    public DateTime Date { get; set; }
    public int DishID { get; set; }
    public int Amount { get; set; }
}
