/*
 * Hosts the loyalty points widget by creating its own view model and using it as the binding
 * context. OnLoadFinished is passed straight through to that view model. Initialize starts
 * RefreshAsync on a thread-pool task without awaiting it, so it returns before loading finishes.
 * RequireLoad is always true.
 */
namespace SchoolApp.Pages.AppWidgets
{

    using SchoolApp.Pages.AppWidget;
    using SchoolApp.Shared.Models.App.Page;

    public partial class LoyaltyPointsWidgetView : ContentView, IWidgetView, IPlacementWidgetView
    {
        #region -- Private attributes -- 
        LoyaltyPointsWidgetViewModel _ViewModel;
        #endregion 

        #region -- Constructor -- 
        public LoyaltyPointsWidgetView()
        {
            this.InitializeComponent();

            this.BindingContext = _ViewModel = new LoyaltyPointsWidgetViewModel();
        }
        #endregion 
        #region -- IWidgetView implementation -- 
        public bool RequireLoad => true;

        public Action<bool> OnLoadFinished
        {
            get => _ViewModel.OnLoadFinished;
            set => _ViewModel.OnLoadFinished = value;
        }

        /// <summary>
        /// Placement is accepted for the interface but not used, so the widget's look does not vary
        /// with it.
        /// </summary>
        public void SetWidgetPlacement(WidgetPlacement placement)
        {

        }

        public void Initialize(BaseWidget widget)
        {
            Task.Run(async () =>
            {
                await _ViewModel.RefreshAsync();
            });
        }
        #endregion 
    }
}
