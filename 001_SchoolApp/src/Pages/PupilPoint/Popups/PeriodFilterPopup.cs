/*
 * View model for a popup listing period filters, each holding its own item list and chosen item.
 * Choosing a filter through SelectedItem or picking an item in the picker both go through
 * UpdateFelters. It marks the current filter, stores the item on it, clears every other filter and
 * its items, refreshes SelectedItemName and then calls the filter's SelectAction.
 */
using SchoolApp.Base.ViewModels;
using SchoolApp.Models.PickerModels;
using System.Windows.Input;

namespace SchoolApp.Pages.PupilPoint.Popups;

public class PeriodFilterViewModel : BaseEntityModel
{
	private string _Header;
	private List<PeriodFilterModel> _Items;

	public PeriodFilterViewModel(string header, List<PeriodFilterModel> items)
	{
		Header = header;
		Items = items;
		// Starts on the first filter that already has a chosen item, or null if none has. Setting
		// SelectedItem here runs UpdateFelters, so Items must be non-null.
		SelectedItem = Items.FirstOrDefault(x => x.SelectedItem != null);
	}

	public string Header { get => _Header; set => SetField(ref _Header, value); }

	public List<PeriodFilterModel> Items
	{
		get => _Items;
		set => SetField(ref _Items, value);
	}

	private PeriodFilterModel _SelectedItem;

	public PeriodFilterModel SelectedItem
	{
		get => _SelectedItem;
		set
		{
			SetField(ref _SelectedItem, value);
			// With no chosen item, the filter's first item is used. For example, a filter with
			// items [A, B] stores A and calls SelectAction(A).
			UpdateFelters(SelectedItem?.SelectedItem ?? SelectedItem?.Items?.FirstOrDefault());
		}
	}

	private string _SelectedItemName;

	public string SelectedItemName { get => _SelectedItemName; set => SetField(ref _SelectedItemName, value); }

	public ICommand OpenFilterCommand
	{
		get => new Command(async () =>
		{
			var pickerModel = new ItemFilterPickerModel();
			// Requires a selected filter, since SelectedItem is dereferenced without a null check.
			pickerModel.Init(SelectedItem.Items, SelectedItem.SelectedItem, SelectedItem.FilterName, SelectedItem.ItemsHeader, (selectedItem) =>
			{
				// The picker choice runs SelectAction once, inside UpdateFelters.
				UpdateFelters(selectedItem);
				return Task.CompletedTask;
			});
			await pickerModel.ShowPicker();
		});
	}

	private void UpdateFelters(ItemModel selectedItem)
	{
		if (SelectedItem != null)
		{
			SelectedItem.IsSelected = true;
			SelectedItem.SelectedItem = selectedItem;
		}
		SelectedItemName = selectedItem?.ItemName ?? string.Empty;
		Items.ForEach(x =>
		{
			if (x != SelectedItem)
			{
				x.IsSelected = false;
				x.SelectedItem = null;
				// Every other filter must have a non-null Items list.
				x.Items.ForEach(a =>
				{
					a.IsSelected = false;
				});
			}
		});
		// A null item clears the selection without calling SelectAction.
		if (selectedItem != null)
			SelectedItem?.SelectAction?.Invoke(selectedItem);
	}
}

public class PeriodFilterModel : BaseEntityModel
{
	private string _FilterName;

	public string FilterName { get => _FilterName; set => SetField(ref _FilterName, value); }

	private bool _IsSelected;

	public bool IsSelected { get => _IsSelected; set => SetField(ref _IsSelected, value); }

	public string ItemsHeader { get; set; }

	public Func<ItemModel, Task> SelectAction { get; set; }

	public List<ItemModel> Items { get; set; }

	public ItemModel SelectedItem { get; set; }
}
