/*
 * Shows a popup for choosing one group from the view model's AllModels and narrows the view model
 * to it. With more than 12 models, the constructor first builds a row of tappable grade circles,
 * one per distinct GroupType, and selects the first grade. With 12 or fewer, it lists every group
 * directly. SelectGrade highlights the chosen circle and rebuilds the class buttons for that
 * grade. It then selects the first button, and SelectClass highlights that button and calls the
 * view model's Filter. The two dictionaries map grade and GroupId to their controls so that
 * highlighting can recolour every entry.
 */
using Mopups.Pages;
using SchoolApp.Base.Controls;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SchoolApp.Base.Popups
{
	public partial class GroupSelectionPopupPage : PopupPage
	{
		PupilSelectionViewModel _ViewModel;
		Dictionary<int, CustomImage> _GradeImages = new Dictionary<int, CustomImage>();
		Dictionary<int, GeneralButton> _ClassButtons = new Dictionary<int, GeneralButton>();

		public GroupSelectionPopupPage(PupilSelectionViewModel viewModel)
		{
			InitializeComponent();
			_ViewModel = viewModel;

			// Layout sizes come from screen width. For example, a width of 400 gives side margins
			// of 40, a content width of 320 and a button margin of about 26.7.
			var horMargin = App.ScreenWidth / 10;
			MainLayout.Margin = horMargin;
			MainLayout.WidthRequest = App.ScreenWidth - (horMargin * 2);

			var btnMargin = App.ScreenWidth / 15;
			SaveButton.Margin = new Thickness(btnMargin, btnMargin / 2, btnMargin, btnMargin / 2);
			SaveButton.HeightRequest = btnMargin * 2;

			if (_ViewModel.AllModels.Count > 12)
			{
				// The grade circles must be built before SelectGrade reads _GradeImages. If no
				// grades were built, no classes are shown.
				FillGrageGrid();

				if (_GradeImages.Any())
				{
					SelectGrade(_GradeImages.Keys.First());
				}
			}
			else
			{
				// Null means no grade filter, so every model gets a class button and no circle is
				// highlighted.
				SelectGrade(null);
			}

			BindingContext = viewModel;
		}

		void FillGrageGrid()
		{
			var counter = 0;

			var stackBasicGrade = new StackLayout { Spacing = 0, HorizontalOptions = LayoutOptions.Center, Orientation = StackOrientation.Horizontal };
			FilterGradeStack.Children.Add(stackBasicGrade);
			// Rows hold six entries. When the counter reaches 7 it resets to 1 and a new row
			// starts, so the seventh grade begins the second row.
			foreach (var item in _ViewModel.AllModels.GroupBy(x => x.GroupType).OrderBy(x => x.Key))
			{
				counter++;
				if (counter > 6)
				{
					counter = 1;

					stackBasicGrade = new StackLayout { Spacing = 0, HorizontalOptions = LayoutOptions.Center, Orientation = StackOrientation.Horizontal };
					FilterGradeStack.Children.Add(stackBasicGrade);
				}

				Grid grid = new Grid { ColumnSpacing = 0, RowSpacing = 0, Margin = 0 };

				CustomImage background = new CustomImage
				{
					Source = "CircleThin.png",
					Foreground = Color.FromHex("#95C11F"),
					WidthRequest = App.ScreenWidth / 8,
					HeightRequest = App.ScreenWidth / 8
				};
				grid.Children.Add(background);

				CustomLabel gradeButton = new CustomLabel { FontSizeSP = 15, TextColor = Color.FromHex("#95C11F"), HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, Text = item.Key.ToString() };
				grid.Children.Add(gradeButton);

				grid.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command<int?>(SelectGrade), CommandParameter = item.Key, NumberOfTapsRequired = 1 });

				stackBasicGrade.Children.Add(grid);
				// Grades are unique keys here because they come from GroupBy.
				_GradeImages.Add(item.Key, background);
			}
		}

		void SelectGrade(int? grade)
		{
			if (grade.HasValue)
			{
				foreach (var control in _GradeImages)
				{
					if (control.Key == grade)
						control.Value.Foreground = Color.FromHex("#F39200");
					else
						control.Value.Foreground = Color.FromHex("#95C11F");
				}
			}

			// The class rows and the map are rebuilt from scratch each time, so old buttons from a
			// previous grade never stay selectable.
			FilterClassStack.Children.Clear();
			_ClassButtons = new Dictionary<int, GeneralButton>();

			var counter = 0;

			var stackClass = new StackLayout { Spacing = 0, HorizontalOptions = LayoutOptions.Center, Orientation = StackOrientation.Horizontal };
			FilterClassStack.Children.Add(stackClass);
			foreach (var item in _ViewModel.AllModels.Where(x => !grade.HasValue || x.GroupType == grade))
			{
				counter++;
				if (counter > 6)
				{
					counter = 1;

					stackClass = new StackLayout { Spacing = 0, HorizontalOptions = LayoutOptions.Center, Orientation = StackOrientation.Horizontal };
					FilterClassStack.Children.Add(stackClass);
				}

				// Names of four characters or fewer are padded with a space on each side. For
				// example, "5A" becomes " 5A ".
				var button = new GeneralButton
				{
					BorderRadius = Device.RuntimePlatform == "iOS" ? App.ScreenWidth / 45 : App.ScreenWidth / 15,
					Color = Color.FromHex("#95C11F"),
					Margin = new Thickness(App.ScreenWidth / 50, App.ScreenWidth / 50, 0, App.ScreenWidth / 50),
					Command = new Command<int>(SelectClass),
					CommandParameter = item.GroupId,
					Content = new CustomLabel
					{
						Margin = App.ScreenWidth / 50,
						TextColor = Colors.White,
						FontSizeSP = 15,
						FontFamily = "{StaticResource BoldFontFamily}",
						Text = item.Name.Length > 4 ? item.Name : $" {item.Name} ",
						VerticalTextAlignment = TextAlignment.Center,
						VerticalOptions = LayoutOptions.Center
					}
				};

				stackClass.Children.Add(button);
				// Dictionary.Add throws on a repeated key, so GroupIds within one grade must be
				// distinct.
				_ClassButtons.Add(item.GroupId, button);
			}

			if (_ClassButtons.Any())
			{
				// Choosing a grade always selects its first class, which also applies the view
				// model filter.
				SelectClass(_ClassButtons.Keys.First());
			}
		}

		void SelectClass(int classId)
		{
			foreach (var control in _ClassButtons)
			{
				if (control.Key == classId)
					control.Value.Color = Color.FromHex("#F39200");
				else
					control.Value.Color = Color.FromHex("#95C11F");
			}

			// Filter runs after recolouring, whatever the id matches.
			_ViewModel.Filter(classId);
		}

		void CustomImage_SizeChanged(object sender, System.EventArgs e)
		{
			// Whatever size the sender reports, it is set to a fifteenth of the screen width.
			var size = App.ScreenWidth / 15;
			(sender as CustomImage).WidthRequest = size;
			(sender as CustomImage).HeightRequest = size;
		}

		void Grid_SizeChanged(object sender, System.EventArgs e)
		{
			var size = App.ScreenWidth / 15;
			(sender as Grid).Margin = new Thickness(size, size / 2, size, size / 2);
			(sender as Grid).HeightRequest = size;
		}
	}
}
