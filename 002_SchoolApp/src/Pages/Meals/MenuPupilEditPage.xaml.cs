/*
 * Builds a meal-choice screen in code. Each meal group becomes a shadowed card with a header and
 * one section per group type, and each filtered item in a type becomes a tappable checkbox row.
 * The view model triggers rebuilds through two callbacks wired on appearing: one fires when groups
 * load and one fires after filtering, and the second is marshalled to the main thread. Each
 * rebuild also refills two dictionaries that map every item to its checkbox image and label, so a
 * tap can restyle rows in place without rebuilding. SizeChanged handlers scale the XAML-declared
 * elements from the screen width.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SchoolApp.Base.Controls;
using SchoolApp.Base.Page;
using SchoolApp.Models;
using SchoolApp.ViewModels.Meals;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SchoolApp.Pages.Meals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPupilEditPage : BasePage
    {
        /// <summary>
        /// Base unit for the page's dimensions, a fortieth of the screen width; on a 400-wide
        /// screen it is 10, so the header grid becomes 60 high.
        /// </summary>
        private double size;
        /// <summary>
        /// Card spacing, a fifteenth of the screen width; 400 gives about 26.7, and cards use half
        /// of it on their sides and bottom.
        /// </summary>
        private double margin;
        /// <summary>
        /// Recreated on every group load and keyed by item instance, so they hold only rows of the
        /// current build; SelectRow reads them to restyle rows.
        /// </summary>
        private Dictionary<MenuPupilEdit, CustomImage> pupilSelectorImages;
        private Dictionary<MenuPupilEdit, CustomLabel> pupilSelectorLabels;

        public MenuPupilEditPage()
        {
            InitializeComponent();
            size = App.ScreenWidth / 40;
            margin = App.ScreenWidth / 15;
        }

        private void GridHeader_SizeChanged(object sender, EventArgs e)
        {
            (sender as Grid).HeightRequest = size * 6;
        }

        /// <summary>
        /// With size 10 this leaves 20 on the left and 120 on the right.
        /// </summary>
        private void GridDay_SizeChanged(object sender, EventArgs e)
        {
            (sender as Grid).Margin = new Thickness(size * 2, 0, size * 12, 0);
        }

        private void GridSeparator_SizeChanged(object sender, EventArgs e)
        {
            (sender as Grid).Margin = new Thickness(size * 10, 0, 0, 0);
            (sender as Grid).WidthRequest = size * 1.2;
        }

        private void StackTime_SizeChanged(object sender, EventArgs e)
        {
            (sender as StackLayout).WidthRequest = size * 10;
        }

        private void StackDetail_SizeChanged(object sender, EventArgs e)
        {
            (sender as StackLayout).Margin = new Thickness(size * 3, size, size, size);
        }

        /// <summary>
        /// This runs on every size change, so these values override the image's previous size; with
        /// size 10 the image is 12 square.
        /// </summary>
        private void CustomImage_SizeChanged(object sender, EventArgs e)
        {
            (sender as CustomImage).WidthRequest = size * 1.2;
            (sender as CustomImage).HeightRequest = size * 1.2;
        }

        private void CustomLabelEndTime_SizeChanged(object sender, EventArgs e)
        {
            (sender as CustomLabel).Margin = new Thickness(size, 0, 0, 0);
        }

        /// <summary>
        /// Refreshes only when the binding context is a MenuPupilEditViewModel; as async void, the
        /// base caller does not await the refresh.
        /// </summary>
        protected override async void OnChangeFilter()
        {
            var viewModel = ViewModel;
            if (viewModel != null)
                await viewModel.SelectPupils();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Assignment replaces any earlier delegates, so returning to the page does not
            // register the callbacks twice.
            if (BindingContext is MenuPupilEditViewModel viewModel)
            {
                viewModel.OnGroupLoaded = OnGroupLoaded;
                viewModel.OnItemsFiltered = OnItemsFiltered;
            }
        }

        private MenuPupilEditViewModel ViewModel => BindingContext as MenuPupilEditViewModel;

        private void OnGroupLoaded()
        {
            var groups = ViewModel.MealGroups;
            // Only a missing list returns before clearing; an empty one clears the cards from the
            // previous load.
            if (groups == null)
                return;

            // Clearing the children and starting fresh dictionaries keeps the maps in step with
            // the rows actually on screen.
            mealTypes.Children.Clear();
            pupilSelectorImages = new Dictionary<MenuPupilEdit, CustomImage>();
            pupilSelectorLabels = new Dictionary<MenuPupilEdit, CustomLabel>();

            foreach (var group in groups)
            {
                // Only the first card gets a top margin of margin/2; later cards get none because
                // the previous card's bottom margin already spaces them.
                var frame = new Frame
                {
                    Padding = 0,
                    HasShadow = true,
                    Margin = new Thickness(margin / 2, mealTypes.Children.Any() ? 0 : margin / 2, margin / 2, margin / 2)
                };

                // Two auto rows: row 0 holds the header and row 1 holds the type sections.
                var groupGrid = new Grid
                {
                    ColumnSpacing = 0,
                    RowSpacing = 0,
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) },
                        new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) }
                    }
                };
                frame.Content = groupGrid;

                var headerStack = new StackLayout
                {
                    BackgroundColor = Color.FromHex("#F6F6F6"),
                    Spacing = 0
                };
                headerStack.Children.Add(new CustomLabel
                {
                    Text = group.Name,
                    FontSizeSP = 15,
                    TextColor = (Color)Application.Current.Resources["GreenColor"],
                    Opacity = 1,
                    Margin = new Thickness(margin / 4, margin / 4, margin / 4, margin / 4)
                });
                groupGrid.Children.Add(headerStack, 0, 0);

                var typesStack = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0 };
                var groupTypes = ViewModel.MealGroupTypes.Where(x => x.MealGroupId == group.Id);
                // A group with no matching types, or with no filtered items, still shows its card
                // with only the header.
                if (groupTypes != null && groupTypes.Any() && ViewModel.FilteredItems != null)
                {
                    foreach (var type in groupTypes)
                    {
                        var items = ViewModel.FilteredItems.Where(x => x.MealGroupTypeId == type.Id);
                        // Types with no filtered items are skipped, so no empty caption or
                        // separator appears.
                        if (!items.Any())
                            continue;

                        var typeGrid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
                        var typeStack = new StackLayout { Spacing = 0 };
                        typeGrid.Children.Add(typeStack);

                        var captionGrid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
                        captionGrid.Children.Add(new CustomLabel
                        {
                            Text = type.Name,
                            TextColor = Color.FromHex("#F39200"),
                            FontSizeSP = 15,
                            VerticalOptions = LayoutOptions.Center,
                            Margin = new Thickness(size * 1.5, size, size, size)
                        });
                        typeStack.Children.Add(captionGrid);
                        typeStack.Children.Add(new BoxView { Style = Application.Current.Resources["SeparatorLine"] as Style });

                        foreach (var item in items)
                        {
                            AddNewMenuOption(typeStack, item, type.Name, false);
                        }

                        typesStack.Children.Add(typeGrid);
                        typesStack.Children.Add(new BoxView { Style = Application.Current.Resources["SeparatorLine"] as Style });
                    }
                }
                groupGrid.Children.Add(typesStack, 0, 1);
                mealTypes.Children.Add(frame);
            }
        }

        private void OnItemsFiltered()
        {
            // Rebuilding changes views, which Xamarin.Forms requires on the main thread, so the
            // rebuild is marshalled there whatever thread raises the callback.
            Device.BeginInvokeOnMainThread(() => OnGroupLoaded());
        }

        /// <summary>
        /// Lays out one row, with the checkbox image in the auto-width column and the name in the
        /// star column. A selected item gets the checked image and dark text, and non-editable
        /// items are dimmed to 0.6.
        /// </summary>
        private void AddNewMenuOption(StackLayout stack, MenuPupilEdit item, string caption, bool setFocus = false)
        {
            var grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            var image = new CustomImage
            {
                Source = item.IsSelected ? "Checked_Checkbox" : "Unchecked_Checkbox",
                WidthRequest = size * 1.8,
                HeightRequest = size * 1.8,
                Margin = new Thickness(size, size, size, size),
                Foreground = Color.FromHex("#95C11F"),
                Opacity = item.IsEditable ? 1 : 0.6
            };
            grid.Children.Add(image, 0, 0);

            var label = new CustomLabel
            {
                Text = item.Name,
                FontSizeSP = 15,
                VerticalOptions = LayoutOptions.Center,
                Opacity = item.IsEditable ? 1 : 0.6,
                TextColor = item.IsSelected ? Color.FromHex("#383838") : Color.FromHex("#828280")
            };
            grid.Children.Add(label, 1, 0);

            // The container reaches SelectRow as the command parameter, carrying the tapped item.
            var container = new ItemGridContainer { Grid = grid, ParentStack = stack, MenuEdit = item };
            grid.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command<ItemGridContainer>(SelectRow),
                CommandParameter = container,
                NumberOfTapsRequired = 1
            });
            // A disabled grid ignores its tap gesture, so non-editable items cannot be selected by
            // tapping.
            grid.IsEnabled = item.IsEditable;
            stack.Children.Add(grid);

            // Dictionary.Add throws on a duplicate key, so an item may appear only once per build.
            pupilSelectorImages.Add(item, image);
            pupilSelectorLabels.Add(item, label);
        }

        /// <summary>
        /// Selects within one meal type: every item of the tapped item's type is set selected
        /// exactly when its time id equals the tapped one's, then its image and label are restyled
        /// through the dictionaries. Example: items A (time 1) and B (time 2) in type 5; tapping B
        /// clears A and checks B. Tapping an already selected row returns at once, so a selection
        /// is not undone by tapping it again.
        /// </summary>
        private void SelectRow(ItemGridContainer row)
        {
            if (row.MenuEdit.IsSelected)
                return;

            foreach (var item in ViewModel.FilteredItems.Where(x => x.MealGroupTypeId == row.MenuEdit.MealGroupTypeId))
            {
                item.IsSelected = item.MealGroupTimeId == row.MenuEdit.MealGroupTimeId;
                pupilSelectorImages[item].Source = item.IsSelected ? "Checked_Checkbox" : "Unchecked_Checkbox";
                pupilSelectorLabels[item].TextColor = item.IsSelected ? Color.FromHex("#383838") : Color.FromHex("#828280");
            }
        }

        /// <summary>
        /// Command parameter that bundles a row's grid, its parent stack and its item.
        /// </summary>
        private class ItemGridContainer
        {
            public Grid Grid { get; set; }
            public StackLayout ParentStack { get; set; }
            public MenuPupilEdit MenuEdit { get; set; }
        }
    }
}
