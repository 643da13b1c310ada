// Stand-in for Acr.UserDialogs (package Acr.UserDialogs): alerts, confirms, toasts and the loading
// indicator. Nothing is drawn here: each request is kept as a UserDialogRequest that the host
// (the phone stand-in) shows and answers. Alerts and confirms finish when the host answers them.

namespace Acr.UserDialogs
{
    public enum MaskType
    {
        None,
        Clear,
        Black,
        Gradient
    }

    public enum UserDialogKind
    {
        Alert,
        Confirm,
        Toast,
        Loading
    }

    public class AlertConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";
        public Action OnAction { get; set; }
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";
        public string CancelText { get; set; } = "Cancel";
        public Action<bool> OnAction { get; set; }
    }

    public class ToastConfig
    {
        public ToastConfig(string message)
        {
            Message = message;
        }

        public string Message { get; set; }
        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(2.5);
    }

    /// <summary>
    /// One dialog the app asked for. Alerts and confirms wait for <see cref="Answer"/>; a toast is
    /// over when its duration has passed; a loading indicator is over when the app hides it.
    /// </summary>
    public class UserDialogRequest
    {
        readonly TaskCompletionSource<bool> _Result = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        internal UserDialogRequest(UserDialogKind kind, string title, string message, string okText, string cancelText, TimeSpan duration, MaskType maskType)
        {
            Kind = kind;
            Title = title;
            Message = message;
            OkText = okText;
            CancelText = cancelText;
            Duration = duration;
            MaskType = maskType;
            Shown = DateTime.Now;
        }

        public UserDialogKind Kind { get; }
        public string Title { get; internal set; }
        public string Message { get; }
        public string OkText { get; }
        public string CancelText { get; }
        public TimeSpan Duration { get; }
        public MaskType MaskType { get; }
        public DateTime Shown { get; }

        /// <summary>True while the dialog is on the screen.</summary>
        public bool IsOpen
        {
            get
            {
                if (_Result.Task.IsCompleted)
                    return false;
                if (Kind == UserDialogKind.Toast)
                    return DateTime.Now - Shown < Duration;
                return true;
            }
        }

        public Task<bool> Result => _Result.Task;

        /// <summary>The user's answer: true for the OK button, false for the cancel button.</summary>
        public void Answer(bool ok)
        {
            _Result.TrySetResult(ok);
            UserDialogs.Changed();
        }

        internal void Close() => _Result.TrySetResult(false);
    }

    public interface IUserDialogs
    {
        void Alert(string message, string title = null, string okText = null);
        void Alert(AlertConfig config);
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null);
        void Toast(string title, TimeSpan? dismissTimer = null);
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
    }

    public interface IProgressDialog : IDisposable
    {
        string Title { get; set; }
        bool IsShowing { get; }
        void Show();
        void Hide();
    }

    public class UserDialogs : IUserDialogs
    {
        static readonly Lazy<IUserDialogs> _Instance = new Lazy<IUserDialogs>(() => new UserDialogs());

        public static IUserDialogs Instance => _Instance.Value;

        static readonly List<UserDialogRequest> _Requests = new List<UserDialogRequest>();

        /// <summary>Every dialog asked for since start, oldest first.</summary>
        public static IReadOnlyList<UserDialogRequest> Requests
        {
            get { lock (_Requests) return _Requests.ToList(); }
        }

        /// <summary>The dialogs on the screen now, oldest first.</summary>
        public static IReadOnlyList<UserDialogRequest> Open => Requests.Where(x => x.IsOpen).ToList();

        /// <summary>Raised when a dialog is shown, answered or hidden.</summary>
        public static event EventHandler DialogsChanged;

        internal static void Changed() => DialogsChanged?.Invoke(null, EventArgs.Empty);

        static UserDialogRequest Add(UserDialogRequest request)
        {
            lock (_Requests)
                _Requests.Add(request);
            Changed();
            return request;
        }

        ProgressDialog _Loading;

        public void Alert(string message, string title = null, string okText = null)
        {
            Add(new UserDialogRequest(UserDialogKind.Alert, title, message, okText ?? "Ok", null, TimeSpan.Zero, MaskType.Black));
        }

        public void Alert(AlertConfig config)
        {
            var request = Add(new UserDialogRequest(UserDialogKind.Alert, config.Title, config.Message, config.OkText, null, TimeSpan.Zero, MaskType.Black));
            if (config.OnAction != null)
                request.Result.ContinueWith(_ => config.OnAction());
        }

        public async Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            var request = Add(new UserDialogRequest(UserDialogKind.Alert, title, message, okText ?? "Ok", null, TimeSpan.Zero, MaskType.Black));
            using (cancelToken?.Register(request.Close))
                await request.Result;
        }

        public async Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null)
        {
            var request = Add(new UserDialogRequest(UserDialogKind.Confirm, config.Title, config.Message, config.OkText, config.CancelText, TimeSpan.Zero, MaskType.Black));
            bool result;
            using (cancelToken?.Register(request.Close))
                result = await request.Result;
            config.OnAction?.Invoke(result);
            return result;
        }

        public void Toast(string title, TimeSpan? dismissTimer = null)
        {
            Add(new UserDialogRequest(UserDialogKind.Toast, title, null, null, null, dismissTimer ?? new ToastConfig(title).Duration, MaskType.None));
        }

        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            _Loading?.Hide();
            _Loading = new ProgressDialog(title, maskType ?? MaskType.Black, null);
            _Loading.Show();
        }

        public void HideLoading()
        {
            _Loading?.Hide();
            _Loading = null;
        }

        /// <summary>
        /// onCancel is ignored in this stub: closing or answering the loading request never calls
        /// it, unlike Acr.UserDialogs, which calls it when the cancel button is tapped.
        /// </summary>
        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            var dialog = new ProgressDialog(title, maskType ?? MaskType.Black, cancelText);
            if (show)
                dialog.Show();
            return dialog;
        }

        class ProgressDialog : IProgressDialog
        {
            readonly MaskType _MaskType;
            readonly string _CancelText;
            UserDialogRequest _Request;

            public ProgressDialog(string title, MaskType maskType, string cancelText)
            {
                Title = title;
                _MaskType = maskType;
                _CancelText = cancelText;
            }

            public string Title { get; set; }

            public bool IsShowing => _Request?.IsOpen == true;

            public void Show()
            {
                if (IsShowing)
                    return;
                _Request = Add(new UserDialogRequest(UserDialogKind.Loading, Title, null, null, _CancelText, TimeSpan.Zero, _MaskType));
            }

            public void Hide()
            {
                if (_Request == null)
                    return;
                _Request.Close();
                _Request = null;
                Changed();
            }

            public void Dispose() => Hide();
        }
    }
}
