/*
 * Shows a server web page in a popup and sends the session's cookies with it. The constructor
 * copies the culture, optional time zone and token cookies from BaseExchangeService onto the REST
 * host. It then points the web view at the server URL plus the view model's relative path.
 * WebViewModel holds that path, the header text and an optional callback, which the page runs when
 * it disappears so the opener can refresh.
 */
using SchoolApp.Base.Controls;
using SchoolApp.Base.RestService;
using SchoolApp.Base.ViewModels;

namespace SchoolApp.Base.Popups;

public partial class WebPopupPage: BasePopupPage
{
    WebViewModel _ViewModel { get; set; }
    int margin;
	public WebPopupPage(WebViewModel model)
	{
		InitializeComponent();
        BindingContext = _ViewModel = model;
        
        margin = App.ScreenWidth / 15;

        List<System.Net.Cookie> cookies = new List<System.Net.Cookie>();
        // Each cookie is rebuilt with its Domain set to the REST host, so the web view sends it
        // with requests to that server.
        cookies.Add(new System.Net.Cookie
        {
            Expires = BaseExchangeService.CultureCookie.Expires,
            Name = BaseExchangeService.CultureCookie.Name,
            Value = BaseExchangeService.CultureCookie.Value,
            Domain = RestServiceClient.GetHost(),
        });
        // The time zone cookie is added only when one exists.
        if (BaseExchangeService.TimeZoneCookie != null)
        {
            cookies.Add(new System.Net.Cookie
            {
                Expires = BaseExchangeService.TimeZoneCookie.Expires,
                Name = BaseExchangeService.TimeZoneCookie.Name,
                Value = BaseExchangeService.TimeZoneCookie.Value,
                Domain = RestServiceClient.GetHost(),
            });
        }
        cookies.Add(new System.Net.Cookie
        {
            Expires = BaseExchangeService.TokenCookie.Expires,
            Name = BaseExchangeService.TokenCookie.Name,
            Value = BaseExchangeService.TokenCookie.Value,
            Domain = RestServiceClient.GetHost(),
        });
        webView.CookieList = cookies;

        // WebURL is appended exactly as given, so it must follow directly after the server URL.
        // Source and Uri get the same address.
        webView.Source = RestServiceClient.GetRestServerURL() + model.WebURL;
        webView.Uri = RestServiceClient.GetRestServerURL() + model.WebURL;
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        // Runs the opener's refresh callback, if one was given, every time the popup disappears.
        _ViewModel.RefreshAction?.Invoke();
    }

}

public class WebViewModel : PropertyChangedBase
{
    public Action RefreshAction { get; set; }
    /// <summary>
    /// When refreshAction is left null, closing the popup triggers nothing.
    /// </summary>
    public WebViewModel(string webUrl, string header, Action refreshAction = null)
    {
        HeaderText = header;
        WebURL = webUrl;
        RefreshAction = refreshAction;
    }

    public string WebURL { get; set; }
    private string _HeaderText;
    public string HeaderText
    {
        get { return _HeaderText; }
        set { SetField(ref _HeaderText, value); }
    }
}
