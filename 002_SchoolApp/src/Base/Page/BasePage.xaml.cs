/*
 * Provides a base ContentPage that wraps each page in a header-and-body template, with bindable
 * properties for header text, image, height, filters and commands. Content given to a derived page
 * goes into ContentContainer, and header content goes into HeaderContainer. Setting
 * PageHeaderHeightDivision recomputes PageHeaderImageHeight, which is then read when the action
 * buttons are placed, so it should be set before PageCommands or the Add*ActionButton calls. The
 * filter command opens a popup built from PageHeaderFilterList and writes the chosen item back
 * into PageHeaderFilterValue. OnAppearing switches between menu and back mode from the detail
 * navigation stack of the main page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Extensions;
using SchoolApp.Base.Controls;
using Xamarin.Forms;

using Xamarin.Forms.Xaml;
using SchoolApp.Base.MasterDetailNavigation;

using SchoolApp.Base.Popups;
using SchoolApp.Base.Controls.ActionButtons;

namespace SchoolApp.Base.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [ContentProperty(nameof(InnerContent))]
    public partial class BasePage : ContentPage
    {
        public static readonly BindableProperty PageHeaderProperty = BindableProperty.Create(
            nameof(PageHeader),
            typeof(string),
            typeof(BasePage),
            null,
            BindingMode.OneWay);

        public static readonly BindableProperty PageHeaderLabelProperty = BindableProperty.Create(
            nameof(PageHeaderLabel),
            typeof(string),
            typeof(BasePage),
            null,
            BindingMode.OneWay);

        /// <summary>
        /// Each new value rebuilds the header action buttons through AddActionButton. A null or
        /// empty list only clears the old buttons.
        /// </summary>
        public static readonly BindableProperty PageCommandsProperty = BindableProperty.Create(
            nameof(PageCommands),
            typeof(List<PageHeaderCommand>),
            typeof(BasePage),
            null,
            BindingMode.OneWay, propertyChanged: (bindable, oldValue, newValue) => ((BasePage)bindable).AddActionButton((List<PageHeaderCommand>)newValue));

        public static readonly BindableProperty PageHeaderImageSourceProperty = BindableProperty.Create(
            nameof(PageHeaderImageSource),
            typeof(string),
            typeof(BasePage),
            null,
            BindingMode.OneWay);

        /// <summary>
        /// The default of 200 holds until a value is assigned or a positive
        /// PageHeaderHeightDivision overrides it.
        /// </summary>
        public static readonly BindableProperty PageHeaderImageHeightProperty = BindableProperty.Create(
            nameof(PageHeaderImageHeight),
            typeof(double),
            typeof(BasePage),
            200.0,
            BindingMode.OneWay);

        /// <summary>
        /// At the default of 0 the image height is left alone. A positive value N sets the image
        /// height to ScreenHeight / N.
        /// </summary>
        public static readonly BindableProperty PageHeaderHeightDivisionProperty = BindableProperty.Create(
            nameof(PageHeaderHeightDivision),
            typeof(double),
            typeof(BasePage),
            0d,
            BindingMode.OneWay, propertyChanged: heightDivisionPropertyChanged);

        public static readonly BindableProperty PageHeaderFilterListProperty = BindableProperty.Create(
            nameof(PageHeaderFilterList),
            typeof(List<IPageHeaderFilter>),
            typeof(BasePage),
            null,
            BindingMode.OneWay);

        /// <summary>
        /// Two-way so that a choice made in the filter popup flows back to whatever is bound here.
        /// </summary>
        public static readonly BindableProperty PageHeaderFilterValueProperty = BindableProperty.Create(
            nameof(PageHeaderFilterValue),
            typeof(IPageHeaderFilter),
            typeof(BasePage),
            null,
            BindingMode.TwoWay);

        /// <summary>
        /// Two-way and normally derived by the PageHeaderFilterList setter rather than set
        /// directly.
        /// </summary>
        public static readonly BindableProperty IsPageHeaderFilterImageVisibleProperty = BindableProperty.Create(
            nameof(IsPageHeaderFilterImageVisible),
            typeof(bool),
            typeof(BasePage),
            false,
            BindingMode.TwoWay);

        /// <summary>
        /// Overwritten on every OnAppearing, so the default only matters before the page first
        /// appears.
        /// </summary>
        public static readonly BindableProperty IsMenuPageProperty = BindableProperty.Create(
            nameof(IsMenuPage),
            typeof(bool),
            typeof(BasePage),
            true,
            BindingMode.OneWay);

        /// <summary>
        /// Target of ContentProperty, so XAML children of a derived page land inside
        /// ContentContainer instead of replacing the whole template.
        /// </summary>
        public View InnerContent
        {
            get { return ContentContainer.Content; }
            set { ContentContainer.Content = value; }
        }

        /// <summary>
        /// Hides ContentPage.Content with new, not override. An assignment through a
        /// ContentPage-typed reference reaches the base property, not the container.
        /// </summary>
        public new View Content
        {
            get { return InnerContent; }
            set { InnerContent = value; }
        }

        public View HeaderInnerContent
        {
            get { return HeaderContainer.Content; }
            set { HeaderContainer.Content = value; }
        }

        public bool CancelsTouchesInView = true;

        public string PageHeader
        {
            get => (string)GetValue(PageHeaderProperty);
            set => SetValue(PageHeaderProperty, value);
        }

        public string PageHeaderLabel
        {
            get => (string)GetValue(PageHeaderLabelProperty);
            set => SetValue(PageHeaderLabelProperty, value);
        }

        public List<PageHeaderCommand> PageCommands
        {
            get => (List<PageHeaderCommand>)GetValue(PageCommandsProperty);
            set => SetValue(PageCommandsProperty, value);
        }

        public string PageHeaderImageSource
        {
            get => (string)GetValue(PageHeaderImageSourceProperty);
            set => SetValue(PageHeaderImageSourceProperty, value);
        }

        public double PageHeaderImageHeight
        {
            get => (double)GetValue(PageHeaderImageHeightProperty);
            set => SetValue(PageHeaderImageHeightProperty, value);
        }

        public double PageHeaderHeightDivision
        {
            get => (double)GetValue(PageHeaderHeightDivisionProperty);
            set => SetValue(PageHeaderHeightDivisionProperty, value);
        }

        /// <summary>
        /// Zero or negative divisions leave the height unchanged. For example, ScreenHeight 640 and
        /// division 3.2 give an image height of 200.
        /// </summary>
        private static void heightDivisionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((double)newValue > 0)
            {
                BasePage page = (BasePage)bindable;
                page.PageHeaderImageHeight = App.ScreenHeight / (double)newValue;
            }
        }

        /// <summary>
        /// The visibility update runs only when the value is assigned through this property. A
        /// binding or SetValue on PageHeaderFilterListProperty stores the list without it.
        /// </summary>
        public List<IPageHeaderFilter> PageHeaderFilterList
        {
            get => (List<IPageHeaderFilter>)GetValue(PageHeaderFilterListProperty);
            set
            {
                SetValue(PageHeaderFilterListProperty, value);
                // The filter image shows only when there is a real choice. Two or more items give
                // true, and one item or null gives false.
                IsPageHeaderFilterImageVisible = (value?.Count ?? 0) > 1;
            }
        }

        public IPageHeaderFilter PageHeaderFilterValue
        {
            get => (IPageHeaderFilter)GetValue(PageHeaderFilterValueProperty);
            set => SetValue(PageHeaderFilterValueProperty, value);
        }

        public bool IsPageHeaderFilterImageVisible
        {
            get => (bool)GetValue(IsPageHeaderFilterImageVisibleProperty);
            set => SetValue(IsPageHeaderFilterImageVisibleProperty, value);
        }

        public bool IsMenuPage
        {
            get => (bool)GetValue(IsMenuPageProperty);
            set => SetValue(IsMenuPageProperty, value);
        }

        /// <summary>
        /// Each read creates a new Command that wraps the private handler.
        /// </summary>
        public System.Windows.Input.ICommand OpenMenuCommand
        {
            get => new Command(OnOpenMenu);
        }

        public System.Windows.Input.ICommand BackCommand
        {
            get => new Command(OnBack);
        }

        public System.Windows.Input.ICommand ChangeFilterCommand
        {
            get => new Command(OnChangeFilter);
        }

        /// <summary>
        /// Casts MainPage to CustomMasterDetailNavigationContainer, so it throws if the main page
        /// is of any other type.
        /// </summary>
        private void OnOpenMenu()
        {
            ((CustomMasterDetailNavigationContainer)Application.Current.MainPage).IsPresented = true;
        }

        /// <summary>
        /// Pops the Detail page's navigation stack rather than this page's Navigation. The returned
        /// task is not awaited.
        /// </summary>
        private void OnBack()
        {
            ((CustomMasterDetailNavigationContainer)Application.Current.MainPage).Detail.Navigation.PopAsync();
        }

        /// <summary>
        /// Builds one selection item per filter and marks the one whose Id equals the current
        /// value's Id. A null current value marks none, and a null PageHeaderFilterList makes
        /// Select throw. applySelection is handed over as the callback for the popup's choice.
        /// </summary>
        protected virtual async void OnChangeFilter()
        {
            var selectionPopupPage = new SelectionPopupPage(
                new SelectionViewModel(
                    PageHeaderFilterList
                    .Select(x => new SelectionIntItemModel { Id = x.Id, Name = x.Name, IsSelected = x.Id == PageHeaderFilterValue?.Id })
                    .ToList<SelectionItemModel>(),
                    applySelection,
                    "Фільтрація"));
            // Pushed through the Rg.Plugins.Popup extension on the main page's navigation, so it
            // covers the whole app and not only this page.
            await Application.Current.MainPage.Navigation.PushPopupAsync(selectionPopupPage);
        }

        private void applySelection(SelectionItemModel model)
        {
            // A model that is not a SelectionIntItemModel yields a null Id, which matches no
            // filter, so nothing changes.
            var selectedOption = PageHeaderFilterList.FirstOrDefault(x => x.Id == (model as SelectionIntItemModel)?.Id);
            // The assignment happens only when a different filter instance is chosen. Picking the
            // current one again leaves PageHeaderFilterValue untouched.
            if ((selectedOption != null) && (selectedOption != PageHeaderFilterValue))
            {
                PageHeaderFilterValue = selectedOption;
            }
        }

        /// <summary>
        /// Called from the PageCommands change handler and also public. Clearing first keeps
        /// repeated calls from stacking buttons.
        /// </summary>
        public void AddActionButton(List<PageHeaderCommand> subButtons)
        {
            layout.Children.Clear();

            if (subButtons != null && subButtons.Any())
            {
                // The button size scales with screen width, for example 390 / 6.5 = 60.
                double buttonSize = App.ScreenWidth / 6.5;

                if (subButtons.Count > 1)
                {
                    // The margins leave a box of buttonSize by buttonSize, centred on the bottom
                    // edge of the header image. With width 390, size 60, image 200 and screen
                    // height 800, the margins are left 310, top 170, right 20 and bottom 510, so
                    // the box spans 170 to 230.
                    layout.Margin = new Thickness(App.ScreenWidth - buttonSize - buttonSize / 3, PageHeaderImageHeight - buttonSize / 2, buttonSize / 3, App.ScreenHeight - buttonSize - PageHeaderImageHeight - buttonSize / 2);

                    // Two or more commands collapse into one expandable button that opens
                    // downward.
                    ExpandableActionButton eabMain = new ExpandableActionButton(PageHeaderImageHeight)
                    {
                        ButtonColor = (Color)Xamarin.Forms.Application.Current.Resources["GreenColor"],
                        ButtonSize = buttonSize / 3,
                        Direction = ExpandDirection.Down
                    };

                    foreach (PageHeaderCommand pc in subButtons)
                    {
                        // Buttons and Labels are filled in the same loop, so index i of each list
                        // comes from the same command.
                        eabMain.Buttons.Add(new ActionButton()
                        {
                            ButtonColor = Color.FromHex("#F39200"),
                            ButtonSize = buttonSize / 3,
                            ButtonIcon = pc.ImageSource,
                            ButtonAction = pc.CommandAction,
                        });

                        // Each label is itself a button that runs the same CommandAction, so
                        // tapping either the icon or the text triggers the command.
                        Grid gridContainer = new Grid()
                        {
                            HorizontalOptions = LayoutOptions.End,
                            VerticalOptions = LayoutOptions.Center,
                            ColumnSpacing = 0,
                            RowSpacing = 0,
                            Children =
                            {
                                new GeneralButton()
                                {
                                    // Corner radius and label margin scale with screen width, like
                                    // the other sizes in this class.
                                    BorderRadius = App.ScreenWidth / 50,
                                    Color = Color.FromHex("#666666"),
                                    Opacity = 1,
                                    Command = new Command(pc.CommandAction),
                                    Content = new CustomLabel()
                                    {
                                        Margin = App.ScreenWidth / 100,
                                        TextColor = Color.White,
                                        FontSizeSP = 12,
                                        FontFamily = "{StaticResource BoldFontFamily}",
                                        Text = pc.CommandLabel,
                                        VerticalTextAlignment = TextAlignment.Center,
                                        VerticalOptions = LayoutOptions.Center
                                    }
                                }
                            }
                        };

                        eabMain.Labels.Add(gridContainer);
                    }

                    layout.Children.Add(eabMain);
                }
                else
                {
                    // The single-button case uses the same box as the expandable case, so one or
                    // many commands sit in the same spot.
                    layout.Margin = new Thickness(App.ScreenWidth - buttonSize - buttonSize / 3, PageHeaderImageHeight - buttonSize / 2, buttonSize / 3, App.ScreenHeight - buttonSize - PageHeaderImageHeight - buttonSize / 2);

                    var pc = subButtons[0];

                    ActionButton cab = new ActionButton()
                    {
                        ButtonColor = (Color)Xamarin.Forms.Application.Current.Resources["GreenColor"],
                        ButtonSize = buttonSize / 3,
                        ButtonIcon = pc.ImageSource,
                        Command = new Command(pc.CommandAction)
                    };
                    // Width and height are both tied to the parent width, which keeps the button
                    // square.
                    var layoutButton = new RelativeLayout();
                    layoutButton.Children.Add(cab, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent(parent => parent.Width), 
                        Constraint.RelativeToParent(parent => parent.Width));

                    layout.Children.Add(layoutButton);
                }

                // Reached only when there is at least one command.
                layout.IsVisible = true;
            }
        }

        /// <summary>
        /// Leaves the grid hidden. A derived page must call ChangeBottomActionGridVisibility(true)
        /// to show the button.
        /// </summary>
        protected void AddBottomActionButton(Color color, string icon, System.Windows.Input.ICommand action)
        {
            bottomActionGrid.Children.Clear();
            bottomActionGrid.IsVisible = false;

            double buttonSize = App.ScreenWidth / 6.5;
            // Gives a buttonSize by buttonSize box in the bottom-right corner, inset by buttonSize
            // / 3 from the right and bottom edges.
            bottomActionGrid.Margin = new Thickness(App.ScreenWidth - buttonSize - buttonSize / 3, App.ScreenHeight - buttonSize - buttonSize / 3, buttonSize / 3, buttonSize / 3);

            ActionButton cafab = new ActionButton()
            {
                ButtonColor = color,
                ButtonIcon = icon,
                ButtonSize = buttonSize / 3,
                Command = action
            };
            var layoutButton = new RelativeLayout();
            // The y constraint of parent.Height minus parent.Width pins the square button to the
            // bottom of its container when the container is taller than wide.
            layoutButton.Children.Add(cafab, Constraint.Constant(0), Constraint.RelativeToParent(parent => parent.Height - parent.Width), Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Width));

            bottomActionGrid.Children.Add(layoutButton);
        }

        /// <summary>
        /// Reads PageHeaderImageHeight at call time, so it lands in the same header-edge box as the
        /// PageCommands button. It stays hidden until ChangeTopActionGridVisibility(true) is
        /// called.
        /// </summary>
        protected void AddTopActionButton(Color color, string icon, System.Windows.Input.ICommand action)
        {
            topActionGrid.Children.Clear();
            topActionGrid.IsVisible = false;

            double buttonSize = App.ScreenWidth / 6.5;
            topActionGrid.Margin = new Thickness(App.ScreenWidth - buttonSize - buttonSize / 3, PageHeaderImageHeight - buttonSize / 2, buttonSize / 3, App.ScreenHeight - buttonSize - PageHeaderImageHeight - buttonSize / 2);

            ActionButton cat = new ActionButton()
            {
                ButtonColor = color,
                ButtonIcon = icon,
                ButtonSize = buttonSize / 3,
                Command = action
            };
            var layoutButton = new RelativeLayout();
            layoutButton.Children.Add(cat, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Width));

            topActionGrid.Children.Add(layoutButton);
        }
        protected void ChangeBottomActionGridVisibility(bool state)
        {
            bottomActionGrid.IsVisible = state;
        }
        protected void ChangeTopActionGridVisibility(bool state)
        {
            topActionGrid.IsVisible = state;
        }
        protected override void OnAppearing()
        {
            // Back mode is chosen only when Detail is a NavigationPage deeper than one page and
            // this page is not its root. For example, a root page at depth 1 shows the menu, and a
            // page pushed to depth 2 shows back.
            NavigationPage currentChildNavigationPage = ((CustomMasterDetailNavigationContainer)Application.Current.MainPage).Detail as NavigationPage;
            if ((currentChildNavigationPage != null) && (currentChildNavigationPage.StackDepth > 1) && (currentChildNavigationPage.RootPage != this))
            {
                IsMenuPage = false;
            }
            else
            {
                IsMenuPage = true;
            }
        }

        public BasePage()
        {
            // Must run first because the named elements used below are created by it.
            InitializeComponent();

            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

            // The navigation bar is hidden because the template's own header carries the menu and
            // back controls.
            NavigationPage.SetHasNavigationBar(this, false);

            // Header bindings resolve against this page's own properties, independent of the
            // page's view-model BindingContext.
            GridHeader.BindingContext = this;

            // The base unit for header spacing is width / 40, for example 9.75 on a 390-wide
            // screen.
            var commonMarginValue = App.ScreenWidth / 40;

            switch (Xamarin.Forms.Device.RuntimePlatform)
            {
                case Xamarin.Forms.Device.iOS:
                    // On iOS the icons get a top margin of 2.5 units instead of 1.5.
                    MenuImage.Margin = new Thickness(commonMarginValue * 1.5, commonMarginValue * 2.5, commonMarginValue * 1.5, commonMarginValue * 1.5);
                    MenuBackImage.Margin = new Thickness(commonMarginValue * 1.5, commonMarginValue * 2.5, commonMarginValue * 1.5, commonMarginValue * 1.5);
                    break;
                default:
                    MenuImage.Margin = new Thickness(commonMarginValue * 1.5, commonMarginValue * 1.5, commonMarginValue * 1.5, commonMarginValue * 1.5);
                    MenuBackImage.Margin = new Thickness(commonMarginValue * 1.5, commonMarginValue * 1.5, commonMarginValue * 1.5, commonMarginValue * 1.5);
                    break;
            }

            // The menu column is 8 units wide, which is one fifth of the screen width.
            StackMenu.WidthRequest = commonMarginValue * 8;

            StackHeaderLabel.Margin = new Thickness(0, 0, 0, commonMarginValue * 2);
            HeaderLabel.Margin = new Thickness(commonMarginValue * 2, commonMarginValue, 0, 0);
            SubHeaderAdditionalLabel.Margin = new Thickness(commonMarginValue * 4, 0, 0, 0);
            SubHeaderLabel.Margin = new Thickness(commonMarginValue * 4, 0, 0, 0);
            SubHeaderLabelImage.Margin = new Thickness(commonMarginValue / 2, 0, 0, 0);

            // Uses the same buttonSize formula as the action buttons, so the save button matches
            // them in size.
            double buttonSize = App.ScreenWidth / 6.5;
            saveActionButton.HeightRequest = buttonSize;
            saveActionButton.WidthRequest = buttonSize;
            saveActionButton.Margin = new Thickness(buttonSize / 3);
            saveActionButton.ButtonSize = buttonSize / 3;
        }
    }
}
