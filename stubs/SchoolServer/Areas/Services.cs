// Stand-in for the school web API the app calls: meals, school services and payments.
// The records below are this area's part of the server's data (Store), read from seed.json and
// seed.services.json; Map adds the area's endpoints.
using Newtonsoft.Json;
using SchoolApp.Shared.Models;
using static SchoolServer.Api;

namespace SchoolServer;

public partial class Store
{
    public List<PaymentRecord> PupilPayments { get; set; } = new();
    public List<SchoolServiceRecord> SchoolServices { get; set; } = new();
}

public static class ServicesApi
{
    public static void Map(WebApplication app, Store store)
    {
    }
}

public class PaymentRecord
{
    public int ID { get; set; }
    public int PupilID { get; set; }
    public decimal Amount { get; set; }
    public DateTime Date { get; set; }
    public string Description { get; set; }
    public List<string> ViewedBy { get; set; } = new();
}

public class SchoolServiceRecord
{
    public int ID { get; set; }
    public string Name { get; set; }
    public List<int> ClassIDs { get; set; } = new();
    public List<string> ViewedBy { get; set; } = new();
}
