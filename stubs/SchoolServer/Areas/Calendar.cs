// Stand-in for the school web API the app calls: calendar, meetings, polls, staff tasks, library and loyalty points.
// The records below are this area's part of the server's data (Store), read from seed.json and
// seed.calendar.json; Map adds the area's endpoints.
using Newtonsoft.Json;
using SchoolApp.Shared.Models;
using static SchoolServer.Api;

namespace SchoolServer;

public partial class Store
{
    public List<PollRecord> Polls { get; set; } = new();
}

public static class CalendarApi
{
    public static void Map(WebApplication app, Store store)
    {
    }
}

public class PollRecord
{
    public int ID { get; set; }
    public string Title { get; set; }
    /// <summary>
    /// Empty for all classes and all kinds of user.
    /// </summary>
    public List<int> ClassIDs { get; set; } = new();
    public List<UserGroupType> UserTypes { get; set; } = new();
    public bool Required { get; set; }
    public List<string> CompletedBy { get; set; } = new();
}
