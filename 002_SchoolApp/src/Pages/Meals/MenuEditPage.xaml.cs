/*
 * Shows a day's menu for editing, built from the view model's meal groups, group types and menu
 * items. When the view model reports that groups are loaded, a header cell is made for each group
 * and the first group is selected. Selecting a group rebuilds one section for each of its types,
 * with an editable row for each filtered item of that type. Each section keeps one blank row, and
 * a new blank item goes into both the unfiltered and filtered lists. Every size comes from size,
 * which the constructor sets before any SizeChanged handler reads it.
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
	public partial class MenuEditPage : BasePage
	{
		/// <summary>
		/// Layout unit, one fortieth of the screen width; all margins and sizes here are multiples
		/// of it, e.g. a 400-wide screen gives 10, so the header height is 60.
		/// </summary>
		double size;
		/// <summary>
		/// Last group passed to SelectGroup; it stays 0 until one is selected, and OnItemsFiltered
		/// skips rebuilding while it is 0.
		/// </summary>
		int selectedGroupId;

		/// <summary>
		/// Header label for each group id, refilled by OnGroupLoaded and recoloured by SelectGroup;
		/// a duplicate group id would make Add throw.
		/// </summary>
		Dictionary<int, CustomLabel> _GroupLabels = new Dictionary<int, CustomLabel>();

		public MenuEditPage ()
		{
			InitializeComponent ();

			size = App.ScreenWidth / 40;

			// The save button's margin is a fifteenth of the screen width, and its height is twice
			// that.
			var buttonMarign = App.ScreenWidth / 15;

			SaveButton.Margin = new Thickness(buttonMarign, 0, buttonMarign, buttonMarign);
			SaveButton.HeightRequest = buttonMarign * 2;
		}

		void GridHeader_SizeChanged(object sender, EventArgs e)
		{
			((Grid)sender).HeightRequest = size * 6;
		}

		void StackGroup_SizeChanged(object sender, EventArgs e)
		{
			((StackLayout)sender).HeightRequest = size * 4;
		}

		void GridDay_SizeChanged(object sender, EventArgs e)
		{
			((Grid)sender).Margin = new Thickness(size * 2, 0, size * 12, 0);
		}

		private void GridSeparator_SizeChanged(object sender, EventArgs e)
		{
			((Grid)sender).Margin = new Thickness(size * 10, 0, 0, 0);
			((Grid)sender).WidthRequest = size * 1.2;
		}

		private void StackTime_SizeChanged(object sender, EventArgs e)
		{
			((StackLayout)sender).WidthRequest = size * 10;
		}

		private void StackDetail_SizeChanged(object sender, EventArgs e)
		{
			((StackLayout)sender).Margin = new Thickness(size * 3, size, size, size);
		}

		private void CustomImage_SizeChanged(object sender, EventArgs e)
		{
			((CustomImage)sender).WidthRequest = size * 1.2;
			((CustomImage)sender).HeightRequest = size * 1.2;
		}


		private void CustomLabelEndTime_SizeChanged(object sender, EventArgs e)
		{
			((CustomLabel)sender).Margin = new Thickness(size, 0, 0, 0);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Assigning the callbacks replaces any earlier ones, so repeated appearances don't
			// stack handlers; nothing is wired if BindingContext isn't a MenuEditViewModel.
			if(BindingContext is MenuEditViewModel viewModel)
			{
				viewModel.OnGroupLoaded = OnGroupLoaded;
				viewModel.OnItemsFiltered = OnItemsFiltered;
			}
		}

		MenuEditViewModel ViewModel => BindingContext as MenuEditViewModel;

		void OnGroupLoaded()
		{
			var groups = ViewModel.MealGroups;

			mealGroups.Children.Clear();
			_GroupLabels.Clear();

			if(groups != null && groups.Any())
			{
				foreach (MealGroup group in groups)
				{
					// Header cells share the screen width equally, e.g. 3 groups on a 360 width
					// get 120 each.
					var groupGrid = new Grid { ColumnSpacing = 0, RowSpacing = 0, WidthRequest = App.ScreenWidth / groups.Count };

					var groupLabel = new CustomLabel { Text = group.Name, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
					groupGrid.Children.Add(groupLabel);
					groupGrid.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command<int>(SelectGroup), CommandParameter = group.Id, NumberOfTapsRequired = 1 });

					_GroupLabels.Add(group.Id, groupLabel);

					mealGroups.Children.Add(groupGrid);
				}

				// When the group list is null or empty, no group is selected and selectedGroupId
				// keeps its old value.
				SelectGroup(groups[0].Id);
			}
		}

		void SelectGroup(int groupId)
		{
			selectedGroupId = groupId;

			foreach (var item in _GroupLabels)
			{
				if (item.Key == groupId)
				{
					item.Value.TextColor = Color.FromHex("#F39200");
				}
				else
				{
					item.Value.TextColor = Color.FromHex("#95C11F");
				}
			}

			var groupTypes = ViewModel.MealGroupTypes.Where(x => x.MealGroupId == groupId);

			mealTypes.Children.Clear();

			// mealTypes is already cleared, so a group with no types or no filtered items shows an
			// empty area.
			if (groupTypes != null && groupTypes.Any() && ViewModel.FilteredItems != null)
			{
				foreach (var type in groupTypes)
				{
					var typeGrid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
					var childStack = new StackLayout { Spacing = 0 };
					typeGrid.Children.Add(childStack);

					var typeCaption = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
					typeCaption.Children.Add(new CustomLabel { Text = type.Name, TextColor = Color.FromHex("#F39200"), FontSizeSP = 14, VerticalOptions = LayoutOptions.Center, Margin = new Thickness(size * 1.5, size, size, size) });
					childStack.Children.Add(typeCaption);
					childStack.Children.Add(new BoxView { Style = Application.Current.Resources["SeparatorLine"] as Style });

					foreach (var item in ViewModel.FilteredItems.Where(x => x.MealGroupTypeId == type.Id))
					{
						AddNewMenuOption(childStack, item, type.Name);
					}

					// A blank row (name null or whitespace) is added only if the type has none, so
					// selecting the same group again adds no extra blanks.
					if(!ViewModel.FilteredItems.Any(x => x.MealGroupTypeId == type.Id && string.IsNullOrWhiteSpace(x.Name)))
					{
						var newItem = new MenuEdit { Date = ViewModel.SelectedDate, MealGroupId = groupId, MealGroupTypeId = type.Id, Name = "" };

						ViewModel.NotFilteredItems.Add(newItem);
						ViewModel.FilteredItems.Add(newItem);

						AddNewMenuOption(childStack, newItem, "Додати");
					}

					mealTypes.Children.Add(typeGrid);
					mealTypes.Children.Add(new BoxView { Style = Application.Current.Resources["SeparatorLine"] as Style });
				}
			}
		}

		void OnItemsFiltered()
		{
			// The work is posted to the main thread because it rebuilds views.
			Device.BeginInvokeOnMainThread(() =>
			{
				if (selectedGroupId > 0)
				{
					SelectGroup(selectedGroupId);
				}
			});
		}

		/// <summary>
		/// Builds a row of circle, entry and close icon; the entry writes to item only when
		/// completed, and only rows added from completion get focus.
		/// </summary>
		void AddNewMenuOption(StackLayout stack, MenuEdit item, string caption, bool setFocus = false)
		{
			var itemGrid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };

			itemGrid.ColumnDefinitions = new ColumnDefinitionCollection();
			itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });


			var circleImage = new CustomImage 
			{ 
				Source = "CircleThin",
				WidthRequest = size, HeightRequest = size,
				Margin = new Thickness(size, size, size, size),
				Foreground = Color.FromHex("#95C11F"), Opacity = 0.5
			};
			itemGrid.Children.Add(circleImage, 0, 0);

			var itemEntry = new GeneralEntry { Text = item.Name, Placeholder = caption, AccentColor = Color.FromHex("#F39200"), FontSizeSP = 14, VerticalOptions = LayoutOptions.Center, IsPlaceHolderVisible = false };
			itemEntry.OnEntryFieldCompleted += (entry) => 
			{
				item.Name = entry.Text;

				// Naming the last blank row adds and focuses a fresh blank row; if a blank still
				// exists for this type, nothing is added.
				if(!ViewModel.FilteredItems.Any(x => x.MealGroupTypeId == item.MealGroupTypeId && string.IsNullOrWhiteSpace(x.Name)))
				{
					var newItem = new MenuEdit { Date = item.Date, MealGroupId = item.MealGroupId, MealGroupTypeId = item.MealGroupTypeId };

					ViewModel.NotFilteredItems.Add(newItem);
					ViewModel.FilteredItems.Add(newItem);

					AddNewMenuOption(stack, newItem, caption, true);
				}
			};
			itemGrid.Children.Add(itemEntry, 1, 0);

			var closeImage = new CustomImage { Source = "Close",
				WidthRequest = size * 1.5, HeightRequest = size * 1.5, 
				Margin = new Thickness(size, size, size, size),
				Foreground = Color.FromHex("#F39200"), Opacity = 1.0
			};

			// Holds the row, its section and its item, so DeleteRow can remove them together.
			var destroyArgs = new ItemGridContainer { Grid = itemGrid, ParentStack = stack, MenuEdit = item };

			closeImage.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command<ItemGridContainer>(DeleteRow), CommandParameter = destroyArgs, NumberOfTapsRequired = 1 });

			itemGrid.Children.Add(closeImage, 2, 0);

			stack.Children.Add(itemGrid);

			if(setFocus)
			{
				itemEntry.FocusEntry();
			}
		}

		void DeleteRow(ItemGridContainer item)
		{
			// ParentStack also holds the caption and separator, so the count check passes whenever
			// a row exists. Named rows are removed from the view and both lists; blank rows stay
			// and are cleared.
			if (item.ParentStack.Children.Count > 1 && !string.IsNullOrWhiteSpace(item.MenuEdit.Name))
			{
				item.ParentStack.Children.Remove(item.Grid);

				ViewModel.NotFilteredItems.Remove(item.MenuEdit);
				ViewModel.FilteredItems.Remove(item.MenuEdit);
			}
			else
			{
				item.MenuEdit.Name = "";
				// The entry's text was set once, not bound, so it is cleared directly.
				item.Grid.Children.OfType<GeneralEntry>().First().Text = "";
			}
		}

		/// <summary>
		/// Command parameter that carries what DeleteRow needs for one row.
		/// </summary>
		class ItemGridContainer
		{
			public Grid Grid { get; set; }

			public StackLayout ParentStack { get; set; }

			public MenuEdit MenuEdit { get; set; }
		}
	}
}
