/*
 * Shows a popup over a MultipleSelectionViewModel that sizes itself from App.ScreenWidth and
 * builds a row-wrapped strip of group buttons from the view model's Groups. Each button runs
 * SelectGroup with its group id, which recolours every button so only the chosen one stands out
 * and then calls the view model's Filter with that id. The constructor must set _ViewModel before
 * AddGroups runs, because AddGroups reads Groups and ShowAllOption from it.
 */
using Mopups.Animations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SchoolApp.Base.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultipleSelectionPopupPage : Mopups.Pages.PopupPage
    {
        MultipleSelectionViewModel _ViewModel { get; set; }
        /// <summary>
        /// Maps a group id to its button, with -1 for the all-groups button; a duplicate id makes
        /// Add throw.
        /// </summary>
        Dictionary<int, Controls.GeneralButton> _GroupButtons { get; set; } = new Dictionary<int, Controls.GeneralButton>();

        public MultipleSelectionPopupPage(MultipleSelectionViewModel viewModel)
        {
            InitializeComponent();

            _ViewModel = viewModel;

            // With a screen width of 600, Indent is 60, giving a 60 margin on every side and a
            // width request of 480.
            int Indent = App.ScreenWidth / 10;
            MainLayout.Margin = Indent;
            MainLayout.WidthRequest = App.ScreenWidth - Indent * 2;

            // With a width of 600, Indent becomes 40, so the margin is 40,20,40,20 and the height
            // request is 80.
            Indent = App.ScreenWidth / 15;
            SaveButton.Margin = new Thickness(Indent, Indent / 2, Indent, Indent / 2);
            SaveButton.HeightRequest = Indent * 2;

            BindingContext = viewModel;

            AddGroups();
        }

        /// <summary>
        /// The same fixed size is set on every size change, so a repeat of the event does not
        /// change the image further.
        /// </summary>
        private void CustomImage_SizeChanged(object sender, EventArgs e)
        {
            int size = App.ScreenWidth / 15;
            (sender as Controls.CustomImage).WidthRequest = size;
            (sender as Controls.CustomImage).HeightRequest = size;
        }

        /// <summary>
        /// Gives the sending Grid a height of one fifteenth of the screen width and a margin built
        /// from that value.
        /// </summary>
        private void Grid_SizeChanged(object sender, EventArgs e)
        {
            int Indent = App.ScreenWidth / 15;
            (sender as Grid).Margin = new Thickness(Indent, Indent / 2, Indent, Indent / 2);
            (sender as Grid).HeightRequest = Indent;
        }

        /// <summary>
        /// Without Groups, no buttons are built and the view model is filtered with -1; otherwise
        /// the strip is rebuilt from scratch and one button is selected.
        /// </summary>
        void AddGroups()
        {
            if (_ViewModel.Groups != null)
            {
                GroupsStack.Children.Clear();
                _GroupButtons = new Dictionary<int, Controls.GeneralButton>();

                // Because lineCount starts at 1 and is raised before each group, the first row
                // takes 5 groups (plus the all-groups button if shown), and each later row takes
                // 6.
                int lineCount = 1;
                StackLayout line = new StackLayout() { Spacing = 0 };
                line.HorizontalOptions = LayoutOptions.Center;
                line.Orientation = StackOrientation.Horizontal;
                GroupsStack.Children.Add(line);

                // The all-groups button passes -1 to SelectGroup.
                if (_ViewModel.ShowAllOption)
                {
                    Controls.GeneralButton allButton = new Controls.GeneralButton()
                    {
                        BorderRadius = Device.RuntimePlatform == Device.iOS ? App.ScreenWidth / 45 : App.ScreenWidth / 15,
                        Color = Color.FromHex("#95C11F"),
                        Margin = new Thickness(App.ScreenWidth / 50, App.ScreenWidth / 50, 0, App.ScreenWidth / 50),
                        Command = new Command<int>(SelectGroup),
                        CommandParameter = -1,
                        Content = new Controls.CustomLabel()
                        {
                            Margin = App.ScreenWidth / 50,
                            TextColor = Colors.White,
                            FontSizeSP = 15,
                            FontFamily = "{StaticResource BoldFontFamily}",
                            Text = "Всі",
                            VerticalTextAlignment = TextAlignment.Center,
                            VerticalOptions = LayoutOptions.Center
                        }
                    };
                    line.Children.Add(allButton);
                    _GroupButtons.Add(-1, allButton);
                }

                foreach (SelectionGroupingModel group in _ViewModel.Groups)
                {
                    // At the sixth group the count reaches 7, so a new centred row is started and
                    // the count resets to 1.
                    lineCount++;
                    if (lineCount > 6)
                    {
                        lineCount = 1;
                        line = new StackLayout() { Spacing = 0 };
                        line.HorizontalOptions = LayoutOptions.Center;
                        line.Orientation = StackOrientation.Horizontal;
                        GroupsStack.Children.Add(line);
                    }

                    Controls.GeneralButton button = new Controls.GeneralButton()
                    {
                        BorderRadius = Device.RuntimePlatform == Device.iOS ? App.ScreenWidth / 45 : App.ScreenWidth / 15,
                        Color = Color.FromHex("#95C11F"),
                        Margin = new Thickness(App.ScreenWidth / 50, App.ScreenWidth / 50, 0, App.ScreenWidth / 50),
                        Command = new Command<int>(SelectGroup),
                        CommandParameter = group.Id,
                        Content = new Controls.CustomLabel()
                        {
                            Margin = App.ScreenWidth / 50,
                            TextColor = Colors.White,
                            FontSizeSP = 15,
                            FontFamily = "{StaticResource BoldFontFamily}",
                            Text = group.Name,
                            VerticalTextAlignment = TextAlignment.Center,
                            VerticalOptions = LayoutOptions.Center
                        }
                    };
                    line.Children.Add(button);
                    _GroupButtons.Add(group.Id, button);
                }

                // Selecting the first key the dictionary yields highlights one button and applies
                // Filter as soon as the popup opens.
                if (_GroupButtons.Any())
                    SelectGroup(_GroupButtons.Keys.First());
            }

            //Фильтрация
            else
            {
                _ViewModel.Filter(-1);
            }
        }

        /// <summary>
        /// An id that matches no button leaves every button in the default colour, but Filter still
        /// runs with that id.
        /// </summary>
        void SelectGroup(int groupId)
        {
            foreach (var button in _GroupButtons)
            {
                if (button.Key == groupId)
                {
                    button.Value.Color = Color.FromHex("#F39200");
                }
                else
                {
                    button.Value.Color = Color.FromHex("#95C11F");
                }
            }

            _ViewModel.Filter(groupId);
        }
    }
}
