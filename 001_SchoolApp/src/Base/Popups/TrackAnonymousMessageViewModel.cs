using System;
using System.Linq;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Mopups.Services;
using Sentry;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.ViewModels;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;

namespace SchoolApp.Base.Popups
{
    /// <summary>
    /// View model for the popup that looks up an anonymous message by the code given when it was
    /// sent, and shows the message with its answer.
    /// </summary>
    public class TrackAnonymousMessageViewModel : PropertyChangedBase
    {
        private string _Code;
        private AnonymousMessageModel _AnonymousMessage;
        private bool _ShowMessage;
        private bool _IsCodeInvalid;

        public string Code
        {
            get => _Code;
            set => SetField(ref _Code, value);
        }

        /// <summary>
        /// The message found for the code; null until a valid code is tracked.
        /// </summary>
        public AnonymousMessageModel AnonymousMessage
        {
            get => _AnonymousMessage;
            set => SetField(ref _AnonymousMessage, value);
        }

        public bool ShowMessage
        {
            get => _ShowMessage;
            set => SetField(ref _ShowMessage, value);
        }

        /// <summary>
        /// True after the server answered that the code is not valid.
        /// </summary>
        public bool IsCodeInvalid
        {
            get => _IsCodeInvalid;
            set => SetField(ref _IsCodeInvalid, value);
        }

        public ICommand TrackCommand => new Command(async () =>
        {
            // An empty code sends no request.
            if (string.IsNullOrEmpty(Code))
                return;

            try
            {
                var response = await ServiceHelper.GetService<IMessageService>().TrackAnonymousMessage(new TrackAnonymousMessageModel { Code = Code.Trim() });
                // A null response leaves the popup unchanged.
                if (response?.Content != null)
                {
                    IsCodeInvalid = !response.Content.IsCodeValid;
                    AnonymousMessage = response.Content.IsCodeValid ? response.Content.AnonymousMessage : null;
                    ShowMessage = AnonymousMessage != null;
                }
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
        });

        public ICommand CloseCommand => new Command(async () =>
        {
            if (MopupService.Instance.PopupStack.Any())
            {
                await MopupService.Instance.PopAsync(true);
            }
        });
    }
}
