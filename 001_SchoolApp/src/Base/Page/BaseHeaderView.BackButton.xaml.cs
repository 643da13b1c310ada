/*
 * Supplies the back-button pieces of a page header: a bindable font-attribute property that
 * restyles the back button, a template that builds icon buttons from bound items, and the tap
 * handler that navigates back through the Shell. The template and its resource lookup share the
 * view's own resources and its PageContainer. Navigation and property-change failures are reported
 * to Sentry instead of propagating.
 */
using CommunityToolkit.Maui.ApplicationModel;
using SchoolApp.Base.Controls.Buttons;
using SchoolApp.Shared.Models.AuthModels;
using SchoolApp.ViewModels.Teacher.Logbook.Offline.Base;
using Syncfusion.Maui.Buttons;


namespace SchoolApp.Base.Page;

public partial class BaseHeaderView : BaseView
{
    /// <summary>
    /// The default is null, and the change handler ignores null.
    /// </summary>
    public static readonly BindableProperty FontAttributeOfBackIconProperty = BindableProperty.Create(nameof(FontAttributeOfBackIcon),
    typeof(FontAttributes?), typeof(BaseView), propertyChanged: OnFontAttributeOfBackIconPropertyChanged);

    public static void OnFontAttributeOfBackIconPropertyChanged(BindableObject b, object o, object n)
    {
        if (b is not BaseHeaderView e)
            return;

        // `and` binds tighter than `or`, so only a value of exactly Italic or exactly Bold gets
        // through; None, Bold|Italic and null leave the button unchanged.
        if (n is not (FontAttributes and FontAttributes.Italic or FontAttributes.Bold))
            return;

        try
        {
            e._backButton.FontAttributes = (FontAttributes)n;
        }
        catch (Exception ex)
        {
            Sentry.SentrySdk.CaptureException(ex);
        }
    }

    private DataTemplate CreateHeaderButtonTemplate()
    {
        // Each item gets its own SfButton whose Command and Text bind to that item's properties.
        return new DataTemplate(() =>
        {
            var button = new SfButton
            {
                Background = Brush.Transparent,
                WidthRequest = 40,
                HeightRequest = 40,
                Margin = new Thickness(5),
                CornerRadius = new CornerRadius(10),
            };

            button.SetBinding(SfButton.CommandProperty, new Binding("Command"));
            // Uses BoolInverse so the button is hidden while the page container's binding context
            // reports IsBusy.
            button.SetBinding(IsVisibleProperty, new Binding("BindingContext.IsBusy",
                converter: FindResource("BoolInverse") as IValueConverter, source: PageContainer));
            button.SetBinding(SfButton.TextProperty, new Binding("Text"));
            button.FontSize = 20;
            button.FontFamily = "FASolidFontFamily";
            button.TextColor = FindResource("ElementColorOnTopBar") as Color;

            return button;
        });
    }

    /// <summary>
    /// Checks this view's resources first and then the application's; returns null when neither has
    /// the key.
    /// </summary>
    private object FindResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;

        return Application.Current?.Resources.TryGetValue(key, out value) == true ? value : null;
    }

    private void OnTapped_GoBackToPrevious(object sender, EventArgs e)
    {
        try
        {
            // Exceptions thrown inside the async lambda never reach the outer catch, so the inner
            // try/catch reports navigation failures.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    try
                    {
                        if (OfflineViewModel is not null)
                        {
                            // Adds the query load=Offline to the back navigation for the previous
                            // page, and the return skips the plain back navigation below.
                            await Shell.Current.GoToAsync("..?load=Offline");
                            return;
                        }

                        await Shell.Current.GoToAsync("..");
                    }
                    catch (Exception ex)
                    {
                        Sentry.SentrySdk.CaptureException(ex);
                    }
                });
            });
        }
        catch (Exception ex)
        {
            Sentry.SentrySdk.CaptureException(ex);
        }

    }
}
