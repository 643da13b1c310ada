// Stand-in for the school web API the app calls: messages, teachers and chat.
// The records below are this area's part of the server's data (Store), read from seed.json and
// seed.messages.json; Map adds the area's endpoints.
using Newtonsoft.Json;
using SchoolApp.Shared.Models;
using static SchoolServer.Api;

namespace SchoolServer;

public partial class Store
{
    public List<MessageRecord> Messages { get; set; } = new();
    public List<ChatRecord> Chats { get; set; } = new();
}

public static class MessagesApi
{
    public static void Map(WebApplication app, Store store)
    {
    }
}

public class MessageRecord
{
    public int ID { get; set; }
    public string FromUserID { get; set; }
    public List<string> ToUserIDs { get; set; } = new();
    public string Subject { get; set; }
    public string Text { get; set; }
    public DateTime Date { get; set; }
    public List<string> ReadBy { get; set; } = new();
}

public class ChatRecord
{
    public int ID { get; set; }
    public string Name { get; set; }
    public List<string> MemberUserIDs { get; set; } = new();
    public List<ChatMessageRecord> Messages { get; set; } = new();
}

public class ChatMessageRecord
{
    public int ID { get; set; }
    public string FromUserID { get; set; }
    public string Text { get; set; }
    public DateTime Date { get; set; }
    public List<string> ReadBy { get; set; } = new();
}
