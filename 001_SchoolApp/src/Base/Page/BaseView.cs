using SchoolApp.Shared.Models.App.Page;

namespace SchoolApp.Base.Page
{
    /// <summary>
    /// Base of the views shown as tab content of the main page. The main page has no page events
    /// for its tabs, so it calls OnAppearing/OnDisappearing itself when the selected tab changes.
    /// </summary>
    public class BaseView : ContentView
    {
        /// <summary>
        /// Gets the configuration of the app page this view shows.
        /// </summary>
        public BasePageConfiguration PageConfiguration { get; private set; }

        /// <summary>
        /// Stores the page configuration and prepares the view for it.
        /// </summary>
        public void Initialize(BasePageConfiguration pageConfiguration)
        {
            PageConfiguration = pageConfiguration;
            PreparePage();
        }

        /// <summary>
        /// Called once the page configuration is set.
        /// </summary>
        public virtual void PreparePage()
        {
        }

        /// <summary>
        /// Called when the view is shown.
        /// </summary>
        public virtual Task OnAppearing()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Called when the view is hidden.
        /// </summary>
        public virtual Task OnDisappearing()
        {
            return Task.CompletedTask;
        }
    }
}
