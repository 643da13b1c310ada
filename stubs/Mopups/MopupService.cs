// Stand-in for Mopups (package Mopups): MopupService keeps the stack of open popups and shows
// each one as a modal page over the app's current page. Mopups draws a popup over the page, so the page
// below neither disappears nor appears again: the phone host leaves it alone while Moving is set.

using Mopups.Pages;

namespace Mopups.Interfaces
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        event EventHandler<PopupPage> Pushed;
        event EventHandler<PopupPage> Popped;
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task PopAllAsync(bool animate = true);
        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Mopups.Services
{
    using Mopups.Interfaces;

    public class MopupService : IPopupNavigation
    {
        static readonly Lazy<IPopupNavigation> _Instance = new Lazy<IPopupNavigation>(() => new MopupService());

        public static IPopupNavigation Instance => _Instance.Value;

        readonly List<PopupPage> _PopupStack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack
        {
            get { lock (_PopupStack) return _PopupStack.ToList(); }
        }

        public event EventHandler<PopupPage> Pushed;
        public event EventHandler<PopupPage> Popped;

        /// <summary>The popup being put on or taken off the screen, while it is.</summary>
        public static PopupPage Moving { get; private set; }

        /// <summary>The navigation of the page the popups are shown over: the app's current window page.</summary>
        static INavigation HostNavigation
        {
            get
            {
                var app = Application.Current;
                var page = app?.Windows.FirstOrDefault()?.Page;
                return page?.Navigation;
            }
        }

        public async Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));
            lock (_PopupStack)
            {
                if (_PopupStack.Contains(page))
                    throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");
                _PopupStack.Add(page);
            }
            var navigation = HostNavigation;
            if (navigation != null)
            {
                Moving = page;
                try { await navigation.PushModalAsync(page, animate); }
                finally { Moving = null; }
            }
            Pushed?.Invoke(this, page);
        }

        public Task PopAsync(bool animate = true)
        {
            PopupPage top;
            lock (_PopupStack)
            {
                if (_PopupStack.Count == 0)
                    throw new InvalidOperationException("No Page in PopupStack");
                top = _PopupStack[_PopupStack.Count - 1];
            }
            return RemovePageAsync(top, animate);
        }

        public async Task PopAllAsync(bool animate = true)
        {
            List<PopupPage> pages;
            lock (_PopupStack)
            {
                if (_PopupStack.Count == 0)
                    throw new InvalidOperationException("No Page in PopupStack");
                pages = _PopupStack.ToList();
            }
            for (int i = pages.Count - 1; i >= 0; i--)
                await RemovePageAsync(pages[i], animate);
        }

        public async Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));
            lock (_PopupStack)
            {
                if (!_PopupStack.Remove(page))
                    throw new InvalidOperationException("The page has not been pushed yet or has been removed already");
            }
            var navigation = HostNavigation;
            if (navigation != null && navigation.ModalStack.Count > 0)
            {
                // A popup is a modal page; only the top modal page can be popped off the window.
                if (navigation.ModalStack[navigation.ModalStack.Count - 1] == page)
                {
                    Moving = page;
                    try { await navigation.PopModalAsync(animate); }
                    finally { Moving = null; }
                }
            }
            Popped?.Invoke(this, page);
        }
    }
}
