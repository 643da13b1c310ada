/*
 * Provides a Mopups popup shell: subclasses place their body through InnerContent into a content
 * container, while the header label and close button bind to this page for Header and
 * CloseCommand. Each appearance logs a Sentry breadcrumb naming the concrete popup type.
 */
using Mopups.Pages;
using System.Windows.Input;

namespace SchoolApp.Base.Popups
{
    public partial class BasePopupPage : PopupPage
    {
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(string), typeof(BasePopupPage), null, BindingMode.OneWay);
        
        public BasePopupPage()
        {
            InitializeComponent();
            // Explicit binding contexts make Header and CloseCommand resolve on this page,
            // whatever context the page itself receives.
            CloseButton.BindingContext = this;
            HeaderLabel.BindingContext = this;
        }

        public ICommand CloseCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // The stack check skips popping when no popup is open; PopAsync(false) closes
                    // the top popup without animation.
                    if (Mopups.Services.MopupService.Instance.PopupStack.Any())
                        await Mopups.Services.MopupService.Instance.PopAsync(false);
                });
            }
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            Sentry.SentrySdk.AddBreadcrumb("Popup Is Appearing", "Event", "Custom", new Dictionary<string, string>
            {
                { "Popup", this.GetType().Name}
            });
        }

        public View InnerContent
        {
            get => ContentContainer.Content;
            set => ContentContainer.Content = value;
        }
        public string Header
        {
            get => (string)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }
    }
}
