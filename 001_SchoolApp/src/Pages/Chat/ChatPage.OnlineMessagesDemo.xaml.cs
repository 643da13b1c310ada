/*
 * Builds the chat page: the title shows the name of the student with the fixed id 1, and the list
 * view is bound to a static message collection seeded with two entries. Pulling down on the list
 * fetches messages through AkavacheNotify, copies each one into a new OnlineMessage, appends only
 * those whose MessageId is not yet listed, and then ends the loading state.
 */
using SchoolApp.Api.Ak.Chat;
using SchoolApp.Api.Ak.Notify;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.ListView;
using System.Reactive.Linq;

namespace SchoolApp.Pages.Chat;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ChatPage : BasePage
{
    /// <summary>
    /// Static, so all ChatPage instances share this list and keep messages appended by earlier
    /// pulls. Observable, so the bound list view shows the messages a pull adds.
    /// </summary>
    private static readonly System.Collections.ObjectModel.ObservableCollection<OnlineMessage> OnlineMessagesForChat =
    [
        new OnlineMessage
        {
            // The seeded ids 1 and 2 are already listed, so any fetched message with either id is
            // skipped.
            MessageId = 1,
            Sender = 1,
            Receiver = 2,
            Type = "Friendly reminders",
            Message = "hello",
            Seen = "Recipient did not see",
            Time = DateTime.UtcNow
        },
        new OnlineMessage
        {
            MessageId = 2,
            Sender = 1,
            Receiver = 0,
            Type = "Personal Alert With Feedback",
            Message = "helllooo",
            Seen = "Recipient did not see",
            Time = DateTime.UtcNow
        }
    ];

    public ChatPage()
    {
        // This must run first so that StudentNameTitle and loadMoreList exist before they are used
        // below.
        InitializeComponent();


        int studentId = 1;
        string studentName = GetStudentName(studentId);

        // Update the title with the student's name
        StudentNameTitle.Text = studentName;


        DataSource = OnlineMessagesForChat;

        #region Load More
        loadMoreList.PullToRequestCommand = new Command(async () =>
        {
            var database = new AkavacheNotify();
            var messages = await database.GetMessageFromStudents();
            // On a null result nothing is added, but IsLoading is still reset below.
            if (messages != null)
            {
                var chatItems = messages.Select(msg => new OnlineMessage
                {
                    MessageId = msg.MessageId,
                    Sender = msg.Sender,
                    Receiver = msg.Receiver,
                    Type = msg.Type, // Map Type
                    Message = msg.Message,
                    Seen = msg.Seen,
                    Time = msg.Time
                }).ToList();

                // The check reads the live collection, so repeated ids within one batch are also
                // dropped: fetching 2, 3, 3 appends a single 3.
                foreach (var chatItem in chatItems)
                {
                    // Skip messages whose MessageId is already in the list.
                    if (!OnlineMessagesForChat.Any(m => m.MessageId == chatItem.MessageId))
                        OnlineMessagesForChat.Add(chatItem);
                }
            }
            loadMoreList.IsLoading = false;
        });
        #endregion
    }
    private string GetStudentName(int studentId)
    {
        var demoService = new DemoService();
        var students = demoService.GetStudentRecords();
        var student = students.FirstOrDefault(s => s.Id == studentId);

        // Falls back to this text when no record has the requested id.
        return student != null ? student.Name : "Unknown Student";


    }
}
