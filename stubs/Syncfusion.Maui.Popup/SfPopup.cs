// Stand-in for Syncfusion.Maui.Popup's SfPopup and PopupStyle: Show puts the ContentTemplate's view on a modal
// page over the current window at the size requested; Dismiss raises Closing and, unless cancelled, removes it.
using System.ComponentModel;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;

namespace Syncfusion.Maui.Popup
{
    public class PopupStyle : BindableObject
    {
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(PopupStyle), default(CornerRadius));

        public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }

    public class SfPopup : ContentView
    {
        public static readonly BindableProperty ContentTemplateProperty =
            BindableProperty.Create(nameof(ContentTemplate), typeof(DataTemplate), typeof(SfPopup), null);

        /// <summary>
        /// ShowHeader and ShowFooter are never read, so the popup shows only the template's view;
        /// the library draws a header by default and a footer when ShowFooter is true.
        /// </summary>
        public static readonly BindableProperty ShowHeaderProperty =
            BindableProperty.Create(nameof(ShowHeader), typeof(bool), typeof(SfPopup), true);

        public static readonly BindableProperty ShowFooterProperty =
            BindableProperty.Create(nameof(ShowFooter), typeof(bool), typeof(SfPopup), false);

        public static readonly BindableProperty PopupStyleProperty =
            BindableProperty.Create(nameof(PopupStyle), typeof(PopupStyle), typeof(SfPopup), null,
                defaultValueCreator: b => new PopupStyle());

        ContentPage host;

        public event EventHandler<CancelEventArgs> Closing;

        public DataTemplate ContentTemplate { get => (DataTemplate)GetValue(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }

        public bool ShowHeader { get => (bool)GetValue(ShowHeaderProperty); set => SetValue(ShowHeaderProperty, value); }

        public bool ShowFooter { get => (bool)GetValue(ShowFooterProperty); set => SetValue(ShowFooterProperty, value); }

        public PopupStyle PopupStyle { get => (PopupStyle)GetValue(PopupStyleProperty); set => SetValue(PopupStyleProperty, value); }

        public bool IsOpen => host != null;

        public void Show(bool isFullScreen = false)
        {
            Open(isFullScreen ? LayoutOptions.Fill : LayoutOptions.Center, isFullScreen ? LayoutOptions.Fill : LayoutOptions.Center, default);
        }

        public void Show(double xPosition, double yPosition)
        {
            Open(LayoutOptions.Start, LayoutOptions.Start, new Thickness(xPosition, yPosition, 0, 0));
        }

        async void Open(LayoutOptions horizontal, LayoutOptions vertical, Thickness margin)
        {
            if (host != null)
                return;
            var navigation = Application.Current?.Windows.FirstOrDefault()?.Page?.Navigation;
            if (navigation == null)
                return;
            var border = new Border
            {
                Content = ContentTemplate?.CreateContent() as View,
                Padding = Padding,
                WidthRequest = WidthRequest,
                HeightRequest = HeightRequest,
                HorizontalOptions = horizontal,
                VerticalOptions = vertical,
                Margin = margin,
                StrokeShape = new RoundRectangle { CornerRadius = PopupStyle?.CornerRadius ?? default },
                BindingContext = BindingContext,
            };
            var page = new ContentPage { Content = new Grid { Children = { border } }, BackgroundColor = Microsoft.Maui.Graphics.Colors.Transparent };
            host = page;
            await navigation.PushModalAsync(page, false);
        }

        public async void Dismiss()
        {
            var page = host;
            if (page == null)
                return;
            var args = new CancelEventArgs();
            Closing?.Invoke(this, args);
            if (args.Cancel)
                return;
            host = null;
            var navigation = page.Navigation;
            if (navigation.ModalStack.LastOrDefault() == page)
                await navigation.PopModalAsync(false);
        }
    }
}
