/*
 * Renders a DataTable as a header row above a scrollable body of Grid rows, with one Label per
 * cell. Every bindable property except RowCommand, and each size change, calls Rebuild. Rebuild
 * discards the old content and rebuilds every row from Source, Columns and ColumnWidths.
 * BuildGridRow lays out one row; for body rows it also attaches a tap that runs RowCommand with
 * the value ResolveParam reads from that row. Cell text passes through CleanCell, which strips
 * leading characters listed in ZeroWidthPrefixes.
 */
using System.Data;
using System.Windows.Input;

namespace SchoolApp.Controls;

public class DataTableView : ContentView
{
    /// <summary>
    /// Each change regenerates the whole table, so setting several properties one after another
    /// rebuilds once per setter.
    /// </summary>
    public static readonly BindableProperty SourceProperty =
        BindableProperty.Create(nameof(Source), typeof(DataTable), typeof(DataTableView),
            propertyChanged: (b, o, n) => ((DataTableView)b).Rebuild());

    public static readonly BindableProperty ColumnsProperty =
        BindableProperty.Create(nameof(Columns), typeof(string[]), typeof(DataTableView),
            propertyChanged: (b, o, n) => ((DataTableView)b).Rebuild());

    public static readonly BindableProperty ColumnWidthsProperty =
        BindableProperty.Create(nameof(ColumnWidths), typeof(int[]), typeof(DataTableView),
            propertyChanged: (b, o, n) => ((DataTableView)b).Rebuild());

    public static readonly BindableProperty HighlightRowWhenNotEmptyProperty =
        BindableProperty.Create(nameof(HighlightRowWhenNotEmpty), typeof(string), typeof(DataTableView),
            propertyChanged: (b, o, n) => ((DataTableView)b).Rebuild());

    public static readonly BindableProperty HighlightColorProperty =
        BindableProperty.Create(nameof(HighlightColor), typeof(Color), typeof(DataTableView),
            Colors.LightYellow, propertyChanged: (b, o, n) => ((DataTableView)b).Rebuild());

    /// <summary>
    /// Changing RowCommand does not call Rebuild, so rows built earlier keep the command they were
    /// given.
    /// </summary>
    public static readonly BindableProperty RowCommandProperty =
        BindableProperty.Create(nameof(RowCommand), typeof(ICommand), typeof(DataTableView));

    /// <summary>
    /// Names the DataTable column whose value becomes the tap command parameter; ResolveParam reads
    /// it from each row.
    /// </summary>
    public static readonly BindableProperty RowCommandParameterPropertyProperty =
        BindableProperty.Create(nameof(RowCommandParameterProperty), typeof(string), typeof(DataTableView),
            propertyChanged: (b, o, n) => ((DataTableView)b).Rebuild());

    public DataTable? Source
    {
        get => (DataTable?)GetValue(SourceProperty);
        set => SetValue(SourceProperty, value);
    }

    public string[]? Columns
    {
        get => (string[]?)GetValue(ColumnsProperty);
        set => SetValue(ColumnsProperty, value);
    }

    public int[]? ColumnWidths
    {
        get => (int[]?)GetValue(ColumnWidthsProperty);
        set => SetValue(ColumnWidthsProperty, value);
    }

    public string? HighlightRowWhenNotEmpty
    {
        get => (string?)GetValue(HighlightRowWhenNotEmptyProperty);
        set => SetValue(HighlightRowWhenNotEmptyProperty, value);
    }

    public Color HighlightColor
    {
        get => (Color)GetValue(HighlightColorProperty);
        set => SetValue(HighlightColorProperty, value);
    }

    public ICommand? RowCommand
    {
        get => (ICommand?)GetValue(RowCommandProperty);
        set => SetValue(RowCommandProperty, value);
    }

    public string? RowCommandParameterProperty
    {
        get => (string?)GetValue(RowCommandParameterPropertyProperty);
        set => SetValue(RowCommandParameterPropertyProperty, value);
    }

    /// <summary>
    /// CleanCell removes these only from the start of a cell, and removes every leading occurrence,
    /// however often they repeat.
    /// </summary>
    private static readonly string[] ZeroWidthPrefixes =
    {
        "\u200D", "\u200C", "\u200B", "\u00AD", "\uFEFF", "\u200E", "\u200F"
    };

    public DataTableView()
    {
        // The first real build happens here, because Rebuild produces nothing while Width is still
        // zero or negative before layout.
        SizeChanged += (_, _) => Rebuild();
    }

    private void Rebuild()
    {
        var src = Source;
        // Content stays empty without a table or a measured width; a later Source change or resize
        // rebuilds it.
        if (src == null || Width <= 0)
        {
            Content = null;
            return;
        }

        // When Columns is non-empty, it chooses and orders the displayed columns by name;
        // otherwise every table column shows, in table order.
        int colCount = Columns != null && Columns.Length > 0
            ? Columns.Length
            : src.Columns.Count;

        string[] headerNames = new string[colCount];
        // This uses the same index-by-index fallback as the row loop, so header text and cell
        // lookup names match.
        for (int i = 0; i < colCount; i++)
            headerNames[i] = Columns != null && i < Columns.Length
                ? Columns[i]
                : src.Columns[i].ColumnName;

        var headerGrid = BuildGridRow(headerNames, isHeader: true);
        var bodyStack = new VerticalStackLayout { Spacing = 0 };
        var bodyScroll = new ScrollView
        {
            Orientation = ScrollOrientation.Both,
            Content = bodyStack
        };

        var outerScroll = new ScrollView
        {
            Content = new VerticalStackLayout
            {
                Spacing = 0,
                Children = { headerGrid, bodyScroll }
            }
        };
        Content = outerScroll;

        foreach (DataRow dr in src.Rows)
        {
            string[] cells = new string[colCount];
            for (int i = 0; i < colCount; i++)
            {
                string colName = Columns != null && i < Columns.Length
                    ? Columns[i]
                    : src.Columns[i].ColumnName;
                // Values are looked up by column name, so a name in Columns that the DataTable
                // lacks makes the indexer throw.
                object val = dr[colName];
                // DBNull and null both become empty strings before cleaning.
                cells[i] = CleanCell(val == DBNull.Value ? "" : (val?.ToString() ?? ""));
            }

            bool highlighted = false;
            // A row is highlighted only if the named column is displayed and its cleaned cell is
            // not blank. For example, with "Remarks" set, a Remarks cell holding only spaces
            // leaves the row plain.
            if (!string.IsNullOrEmpty(HighlightRowWhenNotEmpty))
            {
                for (int i = 0; i < colCount; i++)
                {
                    string colName = Columns != null && i < Columns.Length
                        ? Columns[i]
                        : src.Columns[i].ColumnName;
                    if (colName == HighlightRowWhenNotEmpty &&
                        !string.IsNullOrWhiteSpace(cells[i]))
                    {
                        highlighted = true;
                        break;
                    }
                }
            }

            bodyStack.Add(BuildGridRow(cells, highlighted: highlighted,
                dataRow: dr, columnNames: headerNames));
        }
    }

    private Grid BuildGridRow(string[] cells,
        bool isHeader = false,
        bool highlighted = false,
        DataRow? dataRow = null,
        string[]? columnNames = null)
    {
        int colCount = cells.Length;
        // The header gets a fixed blue background. Body rows use HighlightColor only when
        // highlighted and are otherwise transparent.
        var grid = new Grid
        {
            Padding = new Thickness(4, 6),
            BackgroundColor = isHeader
                ? Color.FromArgb("#4058A3")
                : highlighted
                    ? HighlightColor
                    : Colors.Transparent
        };

        // An int converts to an absolute GridLength, and columns beyond the array fall back to
        // 150. For example, ColumnWidths {80} with three columns gives 80, 150, 150. Header and
        // body rows use the same rule, so their columns line up.
        for (int i = 0; i < colCount; i++)
            grid.ColumnDefinitions.Add(new ColumnDefinition(ColumnWidths != null && i < ColumnWidths.Length
                ? ColumnWidths[i]
                : new GridLength(150)));

        for (int i = 0; i < colCount; i++)
        {
            var lbl = new Label
            {
                Text = cells[i],
                TextColor = isHeader ? Colors.White : Colors.Black,
                FontAttributes = isHeader ? FontAttributes.Bold : FontAttributes.None,
                LineBreakMode = LineBreakMode.NoWrap,
                FontSize = isHeader ? 14 : 13
            };
            grid.Add(lbl, i);
        }

        // Only body rows built while RowCommand is set become tappable.
        if (!isHeader && RowCommand != null && dataRow != null)
        {
            string? arg = ResolveParam(dataRow);
            var tap = new TapGestureRecognizer();
            tap.Command = RowCommand;
            // With no parameter column, or a DBNull value, the command runs with a null parameter.
            if (arg != null)
                tap.CommandParameter = arg;
            grid.GestureRecognizers.Add(tap);
        }

        return grid;
    }

    private string? ResolveParam(DataRow dr)
    {
        if (string.IsNullOrEmpty(RowCommandParameterProperty))
            return null;
        // This is the same name lookup used for cells, so a column name missing from the table
        // throws here.
        object val = dr[RowCommandParameterProperty];
        return val == DBNull.Value ? null : val?.ToString();
    }

    private static string CleanCell(string s)
    {
        // Null and empty input are returned unchanged.
        if (string.IsNullOrEmpty(s))
            return s;
        int pos = 0;
        // Each pass removes at most one prefix and then repeats. The loop stops at the first
        // character that matches none, so these characters in the middle or at the end of the text
        // stay.
        while (pos < s.Length)
        {
            bool strip = false;
            foreach (var pre in ZeroWidthPrefixes)
            {
                if (s.AsSpan(pos).StartsWith(pre))
                {
                    pos += pre.Length;
                    strip = true;
                    break;
                }
            }

            if (!strip)
                break;
        }

        // If the whole string was stripped characters, pos equals Length and the result is empty.
        return s[pos..];
    }
}
