/*
 * Builds the page's visual tree in code, resolving styles by resource key and binding most values
 * to the binding context. A two-row grid places a header over a body, where the web view shares
 * its cell with state labels, and a network banner spans both rows.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;
using Application = Microsoft.Maui.Controls.Application;
using VisualElement = Microsoft.Maui.Controls.VisualElement;
using Microsoft.Maui.Graphics;
using System;
using SchoolApp.Base.Controls;
using SchoolApp.Base.Controls.Buttons;
using SchoolApp.Base.Controls.Network;
using SchoolApp.Resx;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Core;

namespace SchoolApp.Base.Page
{
    public partial class BaseWebPage : ContentPage, INavigatePage
    {
        private Grid PageGrid;
        private Grid GridHeaderBase;
        private Grid TopLayout;
        private IconButton BackButton;
        private RepeaterView MenuToolbar;
        private StackLayout StackHeaderLabel;
        private ContentView HeaderContainer;
        private CookieWebView webView;
        private Label lbNoInternetConnection;
        private NetworkView NetworkView;

        /// <summary>
        /// Page resources take precedence over application ones; a key found in neither yields
        /// null.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }

        /// <summary>
        /// The whole grid is disabled while IsBusy is true, and both the grid and the header report
        /// size changes to the same handler.
        /// </summary>
        private void InitializeComponent()
        {
            SetValue(VisualElement.BackgroundColorProperty, GetStaticResource("PageBackgroundColor"));

            PageGrid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
            PageGrid.SizeChanged += BasePageGrid_SizeChanged;
            PageGrid.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsBusy", converter: (IValueConverter)GetStaticResource("BoolInverse")));
            PageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            PageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var topBarGrid = new Grid();
            Grid.SetRowSpan(topBarGrid, 2);
            var topBarImage = new Image { Aspect = Aspect.AspectFill, VerticalOptions = LayoutOptions.Start };
            topBarImage.SetValue(Image.SourceProperty, GetStaticResource("TopBarImage"));
            topBarGrid.Children.Add(topBarImage);
            PageGrid.Children.Add(topBarGrid);

            GridHeaderBase = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
            Grid.SetRow(GridHeaderBase, 0);
            GridHeaderBase.SizeChanged += BasePageGrid_SizeChanged;
            GridHeaderBase.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            GridHeaderBase.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            TopLayout = new Grid();
            Grid.SetRow(TopLayout, 0);

            var titleGrid = new Grid();
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            BackButton = new IconButton
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(BackButton, 0);
            BackButton.SetBinding(VisualElement.IsVisibleProperty, "ShowBackButton");
            BackButton.SetValue(IconButton.IconColorProperty, GetStaticResource("ElementColorOnTopBar"));
            BackButton.SetValue(BaseIconButton.MarginProperty, new Thickness(16, 12, 16, 12));
            BackButton.SetBinding(BaseIconButton.CommandProperty, "BackCommand");
            BackButton.SetValue(VisualElement.StyleProperty, GetStaticResource("IconButtonStyle"));
            BackButton.SetValue(IconButton.IconProperty, "\uF060");
            BackButton.SetValue(IconButton.IconFontFamilyProperty, "FASolidFontFamily");
            titleGrid.Children.Add(BackButton);

            var titleLabel = new Label
            {
                FontSize = 24,
                VerticalOptions = LayoutOptions.Center,
                FontFamily = "BoldFontFamily",
                Margin = new Thickness(0, 12, 0, 12)
            };
            Grid.SetColumn(titleLabel, 1);
            titleLabel.SetBinding(Label.TextProperty, "PageHeader");
            titleLabel.SetValue(Label.TextColorProperty, GetStaticResource("ElementColorOnTopBar"));
            titleGrid.Children.Add(titleLabel);
            TopLayout.Children.Add(titleGrid);

            MenuToolbar = new RepeaterView
            {
                IsVisible = false,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            MenuToolbar.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);
            MenuToolbar.SetBinding(RepeaterView.ItemsSourceProperty, "TopMenuCommands");
            MenuToolbar.SetValue(StackBase.SpacingProperty, 0d);
            MenuToolbar.SetValue(RepeaterView.ItemTemplateProperty, CreateHeaderButtonTemplate());
            TopLayout.Children.Add(MenuToolbar);

            var busyIndicator = new SfBusyIndicator
            {
                Margin = new Thickness(5),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 40,
                WidthRequest = 40,
                AnimationType = AnimationType.SingleCircle,
                SizeFactor = 0.7,
                Opacity = 0.5
            };
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            busyIndicator.SetBinding(SfBusyIndicator.IsRunningProperty, "IsBusy");
            busyIndicator.SetValue(SfBusyIndicator.TextColorProperty, GetStaticResource("ElementColorOnTopBar"));
            TopLayout.Children.Add(busyIndicator);
            GridHeaderBase.Children.Add(TopLayout);

            StackHeaderLabel = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.End,
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Margin = new Thickness(0)
            };
            Grid.SetRow(StackHeaderLabel, 1);

            var headerLabel = new Label
            {
                FontSize = 18,
                Margin = new Thickness(40, 0, 0, 10),
                FontFamily = "BoldFontFamily"
            };
            headerLabel.SetBinding(Label.TextProperty, "PageHeaderLabel");
            headerLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("PageHeaderLabel", converter: (IValueConverter)GetStaticResource("AvailabilityToBool")));
            headerLabel.SetValue(Label.TextColorProperty, GetStaticResource("ElementColorOnTopBar"));
            StackHeaderLabel.Children.Add(headerLabel);

            var filterGrid = new Grid();
            var filterButton = new SfButton
            {
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(40, 0, 0, 10),
                Background = Brush.Transparent
            };
            filterButton.SetBinding(SfButton.CommandProperty, "ChangeHeaderFilterCommand");
            filterButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("FilterModel", converter: (IValueConverter)GetStaticResource("AvailabilityToBool")));
            filterButton.SetValue(SfButton.ContentProperty, new DataTemplate(new FilterTitleTemplate().LoadDataTemplate));
            filterGrid.Children.Add(filterButton);
            StackHeaderLabel.Children.Add(filterGrid);
            GridHeaderBase.Children.Add(StackHeaderLabel);
            PageGrid.Children.Add(GridHeaderBase);

            var contentGrid = new Grid();
            Grid.SetRow(contentGrid, 1);
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            HeaderContainer = new ContentView();
            Grid.SetRow(HeaderContainer, 0);
            contentGrid.Children.Add(HeaderContainer);

            var bodyGrid = new Grid();
            Grid.SetRow(bodyGrid, 1);

            var webViewGrid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
            webViewGrid.SetValue(VisualElement.BackgroundColorProperty, GetStaticResource("PageBackgroundColor"));

            webView = new CookieWebView { VerticalOptions = LayoutOptions.Fill };
            webView.SetValue(Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.WebView.MixedContentModeProperty, MixedContentHandling.AlwaysAllow);
            webViewGrid.Children.Add(webView);
            bodyGrid.Children.Add(webViewGrid);

            lbNoInternetConnection = new Label
            {
                IsVisible = false,
                Text = ResourceStrings.Network_NoInternetConnection,
                FontSize = 16,
                Margin = new Thickness(10)
            };
            bodyGrid.Children.Add(lbNoInternetConnection);

            var emptyLabel = new Label
            {
                FontSize = 16,
                Margin = new Thickness(10)
            };
            emptyLabel.SetBinding(VisualElement.IsVisibleProperty, "IsEmpty");
            emptyLabel.SetBinding(Label.TextProperty, "IsEmptyText");
            bodyGrid.Children.Add(emptyLabel);

            var parentSubscriptionLabel = new Label
            {
                FontSize = 16,
                Margin = new Thickness(10)
            };
            parentSubscriptionLabel.SetBinding(VisualElement.IsVisibleProperty, "NoParentSubscription");

            var siteLinkTap = new TapGestureRecognizer();
            siteLinkTap.SetBinding(TapGestureRecognizer.CommandProperty, "OpenSiteCommand");
            var siteLinkSpan = new Span
            {
                Text = ResourceStrings.UpdaidSubscriptionLink,
                TextColor = Colors.Blue
            };
            siteLinkSpan.GestureRecognizers.Add(siteLinkTap);

            var subscriptionText = new FormattedString();
            subscriptionText.Spans.Add(new Span { Text = ResourceStrings.UnpaidSubscriptionParent });
            subscriptionText.Spans.Add(new Span { Text = " " });
            subscriptionText.Spans.Add(siteLinkSpan);
            subscriptionText.Spans.Add(new Span { Text = "." });
            parentSubscriptionLabel.FormattedText = subscriptionText;
            bodyGrid.Children.Add(parentSubscriptionLabel);

            var pupilSubscriptionLabel = new Label
            {
                FontSize = 16,
                Margin = new Thickness(10),
                Text = ResourceStrings.UnpaidSubscriptionPupil
            };
            pupilSubscriptionLabel.SetBinding(VisualElement.IsVisibleProperty, "NoPupilSubscription");
            bodyGrid.Children.Add(pupilSubscriptionLabel);

            contentGrid.Children.Add(bodyGrid);
            PageGrid.Children.Add(contentGrid);

            NetworkView = new NetworkView { VerticalOptions = LayoutOptions.Start };
            Grid.SetRow(NetworkView, 0);
            Grid.SetRowSpan(NetworkView, 2);
            PageGrid.Children.Add(NetworkView);

            Content = PageGrid;
        }
    }

}
