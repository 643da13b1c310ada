/*
 * Carries the chat model handed to the chat view model.
 */
using SchoolApp.Shared.Models;

namespace SchoolApp.ViewModels.Chat
{
    public class ChatViewModelInitData
    {
        public ChatModel ChatModel { get; set; } = null!;
    }
}
