// Stand-in for the school web API the app calls: timetable, lessons, homework, tests, workshops and courses.
// The records below are this area's part of the server's data (Store), read from seed.json and
// seed.timetable.json; Map adds the area's endpoints.
using Newtonsoft.Json;
using SchoolApp.Shared.Models;
using static SchoolServer.Api;

namespace SchoolServer;

public partial class Store
{
}

public static class TimetableApi
{
    public static void Map(WebApplication app, Store store)
    {
    }
}
