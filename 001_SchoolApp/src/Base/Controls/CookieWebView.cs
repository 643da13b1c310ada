/*
 * A WebView that holds a cookie list and a target address as two-way bindable properties, and
 * raises callbacks through which other code reports custom navigations and connection failures.
 * The full-screen commands default to pushing the given view inside a new modal page and popping
 * the top modal page. InvokeAction reads a JSON action. For download, share or external-open
 * actions it reads the action's payload as a file description and queues the matching file or
 * browser call on the main thread. Exceptions raised while parsing are sent to Sentry and
 * swallowed.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using SchoolApp.Base.Helpers;
using SchoolApp.Models;
using SchoolApp.Shared.Helpers;
using Newtonsoft.Json;
using Sentry;
using View = Microsoft.Maui.Controls.View;

namespace SchoolApp.Base.Controls;

public class CookieWebView : WebView
{
    /// <summary>
    /// Handle custom navigations
    /// </summary>
    public Action<string> OnCustomNavigating;

    /// <summary>
    /// Invokes when the user has no internet connection, anything related to
    /// web error, etc
    /// </summary>
    public Action OnNoInternetConnection;

    /// <summary>
    /// No default value is given here; the constructor sets a fresh empty list on each instance.
    /// </summary>
    public static readonly BindableProperty CookieListProperty = BindableProperty.Create(
        "CookieList",
        typeof(List<Cookie>),
        typeof(CookieWebView),
        defaultBindingMode: BindingMode.TwoWay);

    public static readonly BindableProperty UriProperty = BindableProperty.Create(
        "Uri",
        typeof(string),
        typeof(CookieWebView),
        defaultBindingMode: BindingMode.TwoWay);

    /// <summary>
    /// The default is a single Command created when the static field is set up, shared by every
    /// instance that does not bind its own; it casts its parameter to View, so any other parameter
    /// type throws when it runs.
    /// </summary>
    public static readonly BindableProperty EnterFullScreenCommandProperty = BindableProperty.Create(
        "EnterFullScreenCommand",
        typeof(ICommand),
        typeof(CookieWebView),
        new Command(async view => await DefaultEnterAsync((View)view)),
        defaultBindingMode: BindingMode.TwoWay);

    /// <summary>
    /// The default ignores its parameter and pops whatever modal page is on top, so it undoes the
    /// enter default only if nothing else pushed a modal page in between.
    /// </summary>
    public static readonly BindableProperty ExitFullScreenCommandProperty = BindableProperty.Create(
        "ExitFullScreenCommand",
        typeof(ICommand),
        typeof(CookieWebView),
        new Command(async view => await DefaultExitAsync()),
        defaultBindingMode: BindingMode.TwoWay);

    public CookieWebView()
    {
        // A list is set per instance here, rather than as a property default, so two views never
        // share one mutable list.
        CookieList = new List<Cookie>();
    }

    public List<Cookie> CookieList
    {
        get => (List<Cookie>)GetValue(CookieListProperty);
        set => SetValue(CookieListProperty, value);
    }

    public string Uri
    {
        get => (string)GetValue(UriProperty);
        set => SetValue(UriProperty, value);
    }

    public ICommand EnterFullScreenCommand
    {
        get => (ICommand)GetValue(EnterFullScreenCommandProperty);
        set => SetValue(EnterFullScreenCommandProperty, value);
    }

    public ICommand ExitFullScreenCommand
    {
        get => (ICommand)GetValue(ExitFullScreenCommandProperty);
        set => SetValue(ExitFullScreenCommandProperty, value);
    }

    public void CustomNavigating(string url)
    {
        // With no handler assigned, the call does nothing.
        OnCustomNavigating?.Invoke(url);
    }

    public void NoInternetConnection()
    {
        OnNoInternetConnection?.Invoke();
    }

    private static async Task DefaultEnterAsync(View view)
    {
        var page = new ContentPage { Content = view };
        // Needs Application.Current.MainPage to be set; otherwise the call throws.
        await Application.Current.MainPage.Navigation.PushModalAsync(page);
    }

    private static async Task DefaultExitAsync()
    {
        await Application.Current.MainPage.Navigation.PopModalAsync();
    }

    /// <summary>
    /// Execute actions by passing an string in JSON format
    /// </summary>
    /// <param name="data"></param>
    public void InvokeAction(string data)
    {
        try
        {
            // Null or empty input is ignored without reporting anything.
            if (string.IsNullOrEmpty(data)) return;

            // Malformed JSON throws and is caught below; the literal "null" deserializes to null
            // and is ignored on the next line.
            var action = JsonConvert.DeserializeObject<AppActionModel>(data);

            if (action == null) return;

            // Action types other than these three fall through with no effect.
            switch (action.Type)
            {
                case AppActionEnum.Download:
                case AppActionEnum.Share:
                case AppActionEnum.ExternalOpen:

                    // The payload is turned back into text with ToString and parsed again as a
                    // file model; a null Object throws NullReferenceException, which the catch
                    // below handles.
                    var file = JsonConvert.DeserializeObject<FileStorageModel>(action.Object.ToString());

                    if (file == null) return;

                    switch (action.Type)
                    {
                        case AppActionEnum.Download:
                            // BeginInvokeOnMainThread only queues the work, so InvokeAction
                            // returns before the download finishes, and failures inside the lambda
                            // are not seen by the catch below.
                            MainThread.BeginInvokeOnMainThread(async () =>
                            {
                                await FileHelper.DownloadFile(ExtendedFileStorageModel.FromFileStorageModel(file));
                            });
                            break;
                        case AppActionEnum.Share:
                            MainThread.BeginInvokeOnMainThread(async () =>
                            {
                                await FileHelper.ShareFile(ExtendedFileStorageModel.FromFileStorageModel(file));
                            });
                            break;
                        case AppActionEnum.ExternalOpen:
                            MainThread.BeginInvokeOnMainThread(async () =>
                            {
                                await Browser.Default.OpenAsync(file.StorageURL);
                            });
                            break;
                    }

                    break;
            }
        }
        catch (Exception e)
        {
            // Errors are reported and swallowed, so callers never learn that the action failed.
            SentrySdk.CaptureException(e);
        }
    }
}
