// Stand-in for the school web API the app calls: news, the class wall and the class.
// The records below are this area's part of the server's data (Store), read from seed.json and
// seed.news.json; Map adds the area's endpoints.
using Newtonsoft.Json;
using SchoolApp.Shared.Models;
using static SchoolServer.Api;

namespace SchoolServer;

public partial class Store
{
    public List<NewsRecord> News { get; set; } = new();
    public List<ClassMessageRecord> ClassMessages { get; set; } = new();
}

public static class NewsApi
{
    public static void Map(WebApplication app, Store store)
    {
    }
}

public class NewsRecord
{
    public int ID { get; set; }
    public string Title { get; set; }
    public string Text { get; set; }
    public DateTime Date { get; set; }
    /// <summary>
    /// Empty for news to the whole school.
    /// </summary>
    public List<int> ClassIDs { get; set; } = new();
    public List<string> ReadBy { get; set; } = new();
}

public class ClassMessageRecord
{
    public int ID { get; set; }
    public int ClassID { get; set; }
    public string FromUserID { get; set; }
    public string Text { get; set; }
    public DateTime Date { get; set; }
    public List<string> ReadBy { get; set; } = new();
}
