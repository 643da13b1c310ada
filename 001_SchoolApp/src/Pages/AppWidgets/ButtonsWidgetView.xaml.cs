/*
 * Lays out a ButtonsWidget as a grid of ButtonWidgetView tiles. Initialize rebuilds the grid's
 * rows and columns, then places one view for each cell, bound to a ButtonWidgetViewModel built
 * from the stored locale and that cell. Each widget row becomes one auto-height grid row over six
 * equal columns, and the row's type decides how many columns each button spans.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Controls;
using SchoolApp.Base.Helpers;
using SchoolApp.Pages.AppWidget;
using SchoolApp.Shared.Models.App.Page;
using SchoolApp.Synchronization;

namespace SchoolApp.Pages.AppWidgets;

public partial class ButtonsWidgetView : ContentView, IWidgetView
{
	public ButtonsWidgetView()
	{
		InitializeComponent();
	}

    /// <summary>
    /// Nothing is fetched, because the grid is built synchronously in Initialize, and this class
    /// never invokes OnLoadFinished.
    /// </summary>
    public bool RequireLoad => false;

    public Action<bool> OnLoadFinished { get; set; }

    public void Initialize(BaseWidget widget)
    {
        if (widget is ButtonsWidget buttonsWidget)
        {
            // Fresh definition collections keep a repeated Initialize from stacking extra rows and
            // columns.
            ButtonsGrid.ColumnDefinitions = new ColumnDefinitionCollection();
            ButtonsGrid.RowDefinitions = new RowDefinitionCollection();

            // Six columns divide evenly into one, two or three buttons per row.
            for (int i = 0; i < 6; i++)
            {
                ButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
            }

            var locale = Preferences.Default.Get(AccountManager.LOCALE_KEY, SchoolHelper.DefaultLocale);

            // rows shown in widget
            for (int i = 0; i < buttonsWidget.Rows.Count; i++)
            {
                var row = buttonsWidget.Rows[i];

                //Add all rows, each row represents one button type
                ButtonsGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

                var colIndex = 0;
                // cells shown in one row
                for (int j = 0; j < row.Cells.Count; j++)
                {
                    var cell = row.Cells[j];
                    var view = new ButtonWidgetView
                    {
                        BindingContext = new ButtonWidgetViewModel(locale, cell)
                    };

                    if (row.RowType == ButtonWidgetRowType.Type1)
                    {
                        // add new button to grid row
                        ButtonsGrid.Add(view, colIndex, 6, i, i + 1);
                        colIndex += 6;
                    }
                    else if (row.RowType == ButtonWidgetRowType.Type2) // 2 buttons, each span 3 columns (1.5 cells per button)
                    {
                        // add new button to grid row
                        ButtonsGrid.Add(view, colIndex, colIndex + (cell.CellSpan * 3), i, i + 1);
                        colIndex += cell.CellSpan * 3;
                    }
                    else if (row.RowType == ButtonWidgetRowType.Type3) // 3 buttons, each span 2 columns (1 cell per button)
                    {
                        // add new button to grid row
                        ButtonsGrid.Add(view, colIndex, colIndex + (cell.CellSpan * 2), i, i + 1);
                        colIndex += cell.CellSpan * 2;
                    }
                }
            }
        }
    }
}
