/*
 * Builds the shared page layout in code. A two-row grid holds a header with a back button, title,
 * menu toolbar and busy indicator, then a body where the scrolling content and the empty-state and
 * subscription labels overlap. Most controls bind to binding-context properties such as IsBusy,
 * PageHeader and SaveCommand. Resource keys are looked up on the page first, then on the
 * application.
 */
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SchoolApp.Base.Controls;
using SchoolApp.Base.Controls.Buttons;
using SchoolApp.Resx;
using Syncfusion.Maui.Buttons;

namespace SchoolApp.Base.Page
{
	public partial class BasePage
	{
		private Grid PageGrid;
		private Grid GridHeaderBase;
		private Grid TopLayout;
		private IconButton BackButton;
		private RepeaterView MenuToolbar;
		private StackLayout StackHeaderLabel;
		private ContentView HeaderContainer;
		private ScrollView scrollBase;
		private ContentView BackgroundContainer;
		private ContentView ContentContainer;
		private SfButton saveActionButton;
		private global::SchoolApp.Base.Controls.Network.NetworkView NetworkView;

		/// <summary>
		/// Fields are created before wiring so that later steps can attach them to their parents;
		/// NetworkView is added last, so it is drawn above both rows.
		/// </summary>
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
		[global::System.Diagnostics.CodeAnalysis.MemberNotNull("PageGrid")]
		[global::System.Diagnostics.CodeAnalysis.MemberNotNull("GridHeaderBase")]
		[global::System.Diagnostics.CodeAnalysis.MemberNotNull("TopLayout")]
		[global::System.Diagnostics.CodeAnalysis.MemberNotNull("BackButton")]
		[global::System.Diagnostics.CodeAnalysis.MemberNotNull("MenuToolbar")]
		[global::System.Diagnostics.CodeAnalysis.MemberNotNull("StackHeaderLabel")]
		[global::System.Diagnostics.CodeAnalysis.MemberNotNull("HeaderContainer")]
		[global::System.Diagnostics.CodeAnalysis.MemberNotNull("scrollBase")]
		[global::System.Diagnostics.CodeAnalysis.MemberNotNull("BackgroundContainer")]
		[global::System.Diagnostics.CodeAnalysis.MemberNotNull("ContentContainer")]
		[global::System.Diagnostics.CodeAnalysis.MemberNotNull("saveActionButton")]
		[global::System.Diagnostics.CodeAnalysis.MemberNotNull("NetworkView")]
		private void InitializeComponent()
		{
			PageGrid = new Grid();
			GridHeaderBase = new Grid();
			TopLayout = new Grid();
			BackButton = new IconButton();
			MenuToolbar = new RepeaterView();
			StackHeaderLabel = new StackLayout();
			HeaderContainer = new ContentView();
			scrollBase = new ScrollView();
			BackgroundContainer = new ContentView();
			ContentContainer = new ContentView();
			saveActionButton = new SfButton();
			NetworkView = new global::SchoolApp.Base.Controls.Network.NetworkView();

			SetValue(VisualElement.BackgroundColorProperty, GetStaticResource("PageBackgroundColor"));

			PageGrid.ColumnSpacing = 0d;
			PageGrid.RowSpacing = 0d;
			PageGrid.SizeChanged += BasePageGrid_SizeChanged;
			PageGrid.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsBusy", converter: (IValueConverter)GetStaticResource("BoolInverse")));
			PageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			PageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

			var topBarImageGrid = new Grid();
			Grid.SetRowSpan(topBarImageGrid, 2);
			var topBarImage = new Image();
			topBarImage.SetValue(Image.SourceProperty, GetStaticResource("TopBarImage"));
			topBarImage.Aspect = Aspect.AspectFill;
			topBarImage.VerticalOptions = LayoutOptions.Start;
			topBarImageGrid.Children.Add(topBarImage);
			PageGrid.Children.Add(topBarImageGrid);

			Grid.SetRow(GridHeaderBase, 0);
			GridHeaderBase.ColumnSpacing = 0d;
			GridHeaderBase.RowSpacing = 0d;
			GridHeaderBase.SizeChanged += BasePageGrid_SizeChanged;
			GridHeaderBase.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			GridHeaderBase.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			Grid.SetRow(TopLayout, 0);

			var titleGrid = new Grid();
			titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			Grid.SetColumn(BackButton, 0);
			BackButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowBackButton"));
			BackButton.SetValue(IconButton.IconColorProperty, GetStaticResource("ElementColorOnTopBar"));
			BackButton.HorizontalOptions = LayoutOptions.Start;
			BackButton.VerticalOptions = LayoutOptions.Center;
			BackButton.SetBinding(BaseIconButton.CommandProperty, new Binding("BackCommand"));
			BackButton.SetValue(VisualElement.StyleProperty, GetStaticResource("IconButtonStyle"));
			BackButton.SetValue(IconButton.IconProperty, "\uF060");
			BackButton.SetValue(IconButton.IconFontFamilyProperty, "FASolidFontFamily");
			titleGrid.Children.Add(BackButton);

			var headerLabel = new Label();
			Grid.SetColumn(headerLabel, 1);
			headerLabel.FontSize = 24d;
			headerLabel.SetBinding(Label.TextProperty, new Binding("PageHeader"));
			headerLabel.SetValue(Label.TextColorProperty, GetStaticResource("ElementColorOnTopBar"));
			headerLabel.VerticalOptions = LayoutOptions.Center;
			headerLabel.FontFamily = "BoldFontFamily";
			headerLabel.Margin = new Thickness(0, 12, 0, 12);
			titleGrid.Children.Add(headerLabel);
			TopLayout.Children.Add(titleGrid);

			MenuToolbar.IsVisible = false;
			MenuToolbar.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);
			MenuToolbar.HorizontalOptions = LayoutOptions.End;
			MenuToolbar.VerticalOptions = LayoutOptions.Center;
			MenuToolbar.SetBinding(RepeaterView.ItemsSourceProperty, new Binding("TopMenuCommands"));
			MenuToolbar.SetValue(StackBase.SpacingProperty, 0d);
			var menuToolbarItemTemplate = new DataTemplate(CreateHeaderButton);
			MenuToolbar.SetValue(RepeaterView.ItemTemplateProperty, menuToolbarItemTemplate);
			TopLayout.Children.Add(MenuToolbar);

			var busyIndicator = new global::Syncfusion.Maui.Core.SfBusyIndicator();
			busyIndicator.Margin = new Thickness(5);
			busyIndicator.HorizontalOptions = LayoutOptions.End;
			busyIndicator.VerticalOptions = LayoutOptions.Center;
			busyIndicator.HeightRequest = 40d;
			busyIndicator.WidthRequest = 40d;
			busyIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy"));
			busyIndicator.SetBinding(global::Syncfusion.Maui.Core.SfBusyIndicator.IsRunningProperty, new Binding("IsBusy"));
			busyIndicator.SetValue(global::Syncfusion.Maui.Core.SfBusyIndicator.AnimationTypeProperty, global::Syncfusion.Maui.Core.AnimationType.Cupertino);
			busyIndicator.SetValue(global::Syncfusion.Maui.Core.SfBusyIndicator.SizeFactorProperty, 0.3d);
			busyIndicator.SetValue(global::Syncfusion.Maui.Core.SfBusyIndicator.IndicatorColorProperty, GetStaticResource("ElementColorOnTopBar"));
			busyIndicator.Opacity = 0.7d;
			TopLayout.Children.Add(busyIndicator);
			GridHeaderBase.Children.Add(TopLayout);

			Grid.SetRow(StackHeaderLabel, 1);
			StackHeaderLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
			StackHeaderLabel.VerticalOptions = LayoutOptions.End;
			StackHeaderLabel.Orientation = StackOrientation.Vertical;
			StackHeaderLabel.Spacing = 0d;
			StackHeaderLabel.Margin = new Thickness(0);

			var headerSubLabel = new Label();
			headerSubLabel.SetBinding(Label.TextProperty, new Binding("PageHeaderLabel"));
			headerSubLabel.FontSize = 18d;
			headerSubLabel.Margin = new Thickness(40, 0, 0, 10);
			headerSubLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("PageHeaderLabel", converter: (IValueConverter)GetStaticResource("AvailabilityToBool")));
			headerSubLabel.FontFamily = "BoldFontFamily";
			headerSubLabel.SetValue(Label.TextColorProperty, GetStaticResource("ElementColorOnTopBar"));
			StackHeaderLabel.Children.Add(headerSubLabel);

			var filterButton = new SfButton();
			filterButton.SetBinding(global::Syncfusion.Maui.Core.ButtonBase.CommandProperty, new Binding("ChangeHeaderFilterCommand"));
			filterButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("FilterModel", converter: (IValueConverter)GetStaticResource("AvailabilityToBool")));
			filterButton.HorizontalOptions = LayoutOptions.FillAndExpand;
			filterButton.Margin = new Thickness(40, 0, 0, 10);
			filterButton.SetValue(SfButton.CornerRadiusProperty, new CornerRadius(0));
			filterButton.SetValue(SfButton.BackgroundProperty, Brush.Transparent);
			var disabledState = new VisualState { Name = "Disabled" };
			disabledState.Setters.Add(new Setter { Property = SfButton.BackgroundProperty, Value = Brush.Transparent });
			var filterButtonStates = new VisualStateGroup();
			filterButtonStates.States.Add(disabledState);
			VisualStateManager.GetVisualStateGroups(filterButton).Add(filterButtonStates);
			var filterButtonContentTemplate = CreateFilterHeaderTemplate();
			filterButton.SetValue(SfButton.ContentProperty, filterButtonContentTemplate);
			StackHeaderLabel.Children.Add(filterButton);
			GridHeaderBase.Children.Add(StackHeaderLabel);
			PageGrid.Children.Add(GridHeaderBase);

			var bodyGrid = new Grid();
			Grid.SetRow(bodyGrid, 1);
			bodyGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			bodyGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			Grid.SetRow(HeaderContainer, 0);
			bodyGrid.Children.Add(HeaderContainer);

			var contentGrid = new Grid();
			Grid.SetRow(contentGrid, 1);

			var scrollGrid = new Grid();
			scrollGrid.ColumnSpacing = 0d;
			scrollGrid.RowSpacing = 0d;
			BackgroundContainer.VerticalOptions = LayoutOptions.Fill;
			scrollGrid.Children.Add(BackgroundContainer);
			ContentContainer.SetValue(VisualElement.BackgroundColorProperty, GetStaticResource("PageBackgroundColor"));
			scrollGrid.Children.Add(ContentContainer);
			scrollBase.Content = scrollGrid;
			contentGrid.Children.Add(scrollBase);

			var emptyLabel = new Label();
			emptyLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEmpty"));
			emptyLabel.SetBinding(Label.TextProperty, new Binding("IsEmptyText"));
			emptyLabel.FontSize = 16d;
			emptyLabel.Margin = new Thickness(10);
			contentGrid.Children.Add(emptyLabel);

			var parentSubscriptionLabel = new Label();
			parentSubscriptionLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("NoParentSubscription"));
			parentSubscriptionLabel.FontSize = 16d;
			parentSubscriptionLabel.Margin = new Thickness(10);
			var parentSubscriptionText = new FormattedString();
			parentSubscriptionText.Spans.Add(new Span { Text = ResourceStrings.UnpaidSubscriptionParent });
			parentSubscriptionText.Spans.Add(new Span { Text = " " });
			var subscriptionLinkSpan = new Span();
			subscriptionLinkSpan.Text = ResourceStrings.UpdaidSubscriptionLink;
			subscriptionLinkSpan.TextColor = Colors.Blue;
			var subscriptionLinkTap = new TapGestureRecognizer();
			subscriptionLinkTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("OpenSiteCommand"));
			subscriptionLinkSpan.GestureRecognizers.Add(subscriptionLinkTap);
			parentSubscriptionText.Spans.Add(subscriptionLinkSpan);
			parentSubscriptionText.Spans.Add(new Span { Text = "." });
			parentSubscriptionLabel.FormattedText = parentSubscriptionText;
			contentGrid.Children.Add(parentSubscriptionLabel);

			var pupilSubscriptionLabel = new Label();
			pupilSubscriptionLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("NoPupilSubscription"));
			pupilSubscriptionLabel.FontSize = 16d;
			pupilSubscriptionLabel.Margin = new Thickness(10);
			pupilSubscriptionLabel.Text = ResourceStrings.UnpaidSubscriptionPupil;
			contentGrid.Children.Add(pupilSubscriptionLabel);

			bodyGrid.Children.Add(contentGrid);
			PageGrid.Children.Add(bodyGrid);

			Grid.SetRow(saveActionButton, 1);
			saveActionButton.WidthRequest = 40d;
			saveActionButton.HeightRequest = 40d;
			saveActionButton.SetValue(SfButton.BackgroundProperty, GetStaticResource("Primary400Color"));
			saveActionButton.Margin = new Thickness(20);
			saveActionButton.HorizontalOptions = LayoutOptions.End;
			saveActionButton.VerticalOptions = LayoutOptions.End;
			saveActionButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSaveEnabled"));
			saveActionButton.SetBinding(global::Syncfusion.Maui.Core.ButtonBase.CommandProperty, new Binding("SaveCommand"));
			saveActionButton.SetBinding(VisualElement.OpacityProperty, new Binding("IsSaveEnabled", converter: (IValueConverter)GetStaticResource("VisibilityOpacity")));
			var saveButtonContentTemplate = CreateCheckIconTemplate();
			saveActionButton.SetValue(SfButton.ContentProperty, saveButtonContentTemplate);
			PageGrid.Children.Add(saveActionButton);

			Grid.SetRow(NetworkView, 0);
			Grid.SetRowSpan(NetworkView, 2);
			NetworkView.VerticalOptions = LayoutOptions.Start;
			PageGrid.Children.Add(NetworkView);

			// base.Content: BasePage's own Content property puts a view into ContentContainer,
			// which lies inside PageGrid.
			base.Content = PageGrid;
		}

		private object GetStaticResource(string key)
		{
			// Page resources win: if both dictionaries define PageBackgroundColor, the page's
			// value is returned.
			if (Resources.TryGetValue(key, out var value))
				return value;
			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			// A key missing from both dictionaries throws, so InitializeComponent stops at that
			// key.
			throw new KeyNotFoundException($"StaticResource not found for key {key}");
		}
	}
}
