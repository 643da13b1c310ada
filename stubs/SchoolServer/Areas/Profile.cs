// Stand-in for the school web API the app calls: profile, settings, anonymous messages and home widgets.
// The records below are this area's part of the server's data (Store), read from seed.json and
// seed.profile.json; Map adds the area's endpoints.
using Newtonsoft.Json;
using SchoolApp.Shared.Models;
using static SchoolServer.Api;

namespace SchoolServer;

public partial class Store
{
}

public static class ProfileApi
{
    public static void Map(WebApplication app, Store store)
    {
    }
}
