/*
 * Shows a DataTable as a grid of labels and rebuilds it each time Source changes.
 * PrepareTableAsync first formats every cell to text and sizes the columns on a background task.
 * It then adds the rows to BodyStack on the main thread in small batches, with a loading overlay
 * up until the first batch is shown. Each rebuild takes a new value of _renderVersion, and every
 * stage stops once a newer rebuild has begun. UpdateFooter and SetEmpty keep the footer's counts
 * in line with what is on screen, and OnBodyScrolled keeps the header's horizontal scroll in step
 * with the body's.
 */
using System.Data;

namespace SchoolApp.Controls;

public partial class DataTableView : ContentView
{
    public DataTable? Source
    {
        get => (DataTable?)GetValue(SourceProperty);
        set => SetValue(SourceProperty, value);
    }

    /// <summary>
    /// Any change, including setting it to null, starts a fresh rebuild through OnSourceChanged.
    /// </summary>
    public static readonly BindableProperty SourceProperty =
        BindableProperty.Create(nameof(Source), typeof(DataTable), typeof(DataTableView), null,
            propertyChanged: OnSourceChanged);

    public bool ShowFooter
    {
        get => (bool)GetValue(ShowFooterProperty);
        set => SetValue(ShowFooterProperty, value);
    }

    /// <summary>
    /// Defaults to true, and a change only refreshes the footer, not the grid.
    /// </summary>
    public static readonly BindableProperty ShowFooterProperty =
        BindableProperty.Create(nameof(ShowFooter), typeof(bool), typeof(DataTableView), true,
            propertyChanged: (b, _, _) => ((DataTableView)b).UpdateFooter());

    private static readonly Color HeaderBg = Color.FromArgb("#0B6E4F");
    private static readonly Color RowAltBg = Color.FromArgb("#F5FAF7");
    private static readonly Color CellFg = Color.FromArgb("#1A2E25");
    private static readonly Color BorderClr = Color.FromArgb("#E1ECE6");

    /// <summary>Hard cap regardless of MaxDisplayRows.</summary>
    private const int AbsoluteMaxRows = 5000;

    /// <summary>
    /// Rows added per main-thread call, so 1,500 rows take 60 separate dispatches.
    /// </summary>
    private const int UiAddBatch = 25;

    /// <summary>
    /// Raised once per rebuild. Each stage compares the token it captured against this value and
    /// gives up when they differ, so a slow older rebuild never writes over a newer one.
    /// </summary>
    private int _renderVersion;
    /// <summary>
    /// Sum of the column widths. It stays zero until the header is built, and that keeps
    /// OnBodyScrolled idle.
    /// </summary>
    private double _tableWidth;
    private bool _displayTruncated;
    private int _rowsDisplayed;
    private int _rowsInSourceTable;

    /// <summary>
    /// Max rows added as UI cells (reports can be large).
    /// </summary>
    public int MaxDisplayRows
    {
        get => (int)GetValue(MaxDisplayRowsProperty);
        set => SetValue(MaxDisplayRowsProperty, value);
    }

    /// <summary>
    /// Defaults to 1500, and zero or negative values fail validation. The cap actually used is also
    /// held at AbsoluteMaxRows, so 8000 still shows at most 5000 rows.
    /// </summary>
    public static readonly BindableProperty MaxDisplayRowsProperty =
        BindableProperty.Create(nameof(MaxDisplayRows), typeof(int), typeof(DataTableView), 1500,
            validateValue: (_, v) => v is int i && i > 0);

    public DataTableView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The returned Task is discarded, so nothing here waits on the rebuild or sees its exceptions.
    /// </summary>
    private static void OnSourceChanged(BindableObject bindable, object oldValue, object newValue) =>
        ((DataTableView)bindable).PrepareTableAsync();

    /// <summary>
    /// In the empty state the footer counts the raw source rows. Otherwise it reports the rows
    /// actually added, plus a truncation notice.
    /// </summary>
    private void UpdateFooter()
    {
        if (EmptyLabel.IsVisible)
        {
            if (ShowFooter)
            {
                var n = Source?.Rows.Count ?? 0;
                FooterLabel.Text = n == 0 ? "0 rows" : $"{n} row(s)";
            }

            FooterLabel.IsVisible = ShowFooter;
            return;
        }

        if (Source is null)
            return;

        if (!ShowFooter)
        {
            FooterLabel.IsVisible = false;
            return;
        }

        // For example, with 3,200 source rows and a cap of 1,500, this shows 1,500 of 3,200. A
        // display that was not truncated just shows the added count.
        FooterLabel.Text = _displayTruncated && _rowsInSourceTable > 0
            ? $"On-screen {_rowsDisplayed:N0} of {_rowsInSourceTable:N0} rows. Date range thoda chhota karke poori list dekhein."
            : $"{_rowsDisplayed:N0} row(s)";

        FooterLabel.IsVisible = true;
    }

    private async Task PrepareTableAsync()
    {
        // The token is taken before the first await, so a later Source change made during any
        // await makes this run stale.
        var renderToken = Interlocked.Increment(ref _renderVersion);

        _tableWidth = 0;
        _displayTruncated = false;
        _rowsDisplayed = 0;
        _rowsInSourceTable = 0;

        // Source is read only once, so a later change cannot mix rows from two tables into one
        // run.
        var dt = Source;

        // This clears the old grid first. If a newer rebuild has already started, it leaves the UI
        // to that rebuild.
        await MainThread.InvokeOnMainThreadAsync(() =>
        {
            if (renderToken != _renderVersion)
                return;

            BodyStack.Children.Clear();
            HeaderContent.Children.Clear();
            HeaderHScroll.IsVisible = false;
            EmptyLabel.IsVisible = false;
        });

        // A null table, one with no columns and one with no rows all lead to the empty state.
        if (dt is null || dt.Columns.Count == 0 || dt.Rows.Count == 0)
        {
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                if (renderToken != _renderVersion)
                    return;
                ShowLoading(false);
                SetEmpty();
            });

            return;
        }

        var total = dt.Rows.Count;
        // With MaxDisplayRows at 1500 and 3,200 rows, takeCount is 1500 and truncated is true.
        // With 200 rows, takeCount is 200 and truncated is false.
        var takeCount = Math.Min(Math.Min(MaxDisplayRows, AbsoluteMaxRows), total);
        _rowsInSourceTable = total;
        _displayTruncated = total > takeCount;

        await MainThread.InvokeOnMainThreadAsync(() =>
        {
            if (renderToken != _renderVersion)
                return;
            ShowLoading(true, $"Grid tayyar ho raha hai (0/{takeCount:N0})…");
        });

        double totalW;
        string[] colNames;
        List<double> colWidths;
        string[][] rowText;

        try
        {
            // Build string cache off the UI thread.
            var (cw, tw, cn, rows) = await Task.Run(() =>
            {
                var cw2 = new List<double>(dt.Columns.Count);
                var cn2 = new string[dt.Columns.Count];
                for (var c = 0; c < dt.Columns.Count; c++)
                {
                    cw2.Add(GuessColumnWidthDps(dt, c));
                    cn2[c] = dt.Columns[c].ColumnName ?? "";
                }

                var tw2 = cw2.Sum();

                var rows2 = new string[takeCount][];
                for (var r = 0; r < takeCount; r++)
                {
                    // On being superseded it returns no rows and zero width, so the check after
                    // the task ends the run without building the grid.
                    if (renderToken != _renderVersion)
                        return (cw2, 0d, cn2, Array.Empty<string[]>());

                    var row = new string[dt.Columns.Count];
                    var dr = dt.Rows[r];
                    for (var col = 0; col < dt.Columns.Count; col++)
                        row[col] = FormatCell(dr[col], dt.Columns[col].DataType);

                    rows2[r] = row;
                }

                return (cw2, tw2, cn2, rows2);
            });

            colWidths = cw;
            totalW = tw;
            colNames = cn;
            rowText = rows;
        }
        catch
        {
            // Any exception while reading or formatting the table leads to the empty state instead
            // of a half-built grid.
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                if (renderToken != _renderVersion)
                    return;
                ShowLoading(false);
                SetEmpty();
            });

            return;
        }

        if (renderToken != _renderVersion || rowText.Length == 0)
        {
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                if (renderToken == _renderVersion)
                    ShowLoading(false);
            });

            return;
        }

        await MainThread.InvokeOnMainThreadAsync(() =>
        {
            if (renderToken != _renderVersion)
                return;

            _tableWidth = totalW;

            BuildHeaderRow(colNames, colWidths);

            // The body and header get the same width so their columns line up when scrolled
            // horizontally.
            BodyStack.WidthRequest = _tableWidth;
            BodyStack.MinimumWidthRequest = _tableWidth;
            HeaderContent.WidthRequest = _tableWidth;
            HeaderHScroll.IsVisible = true;
        });

        try
        {
            // The token is checked before each batch, so a newer Source stops this loop within one
            // batch.
            for (var start = 0; start < rowText.Length; start += UiAddBatch)
            {
                if (renderToken != _renderVersion)
                    break;

                var s0 = start;
                var end = Math.Min(s0 + UiAddBatch, rowText.Length);

                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    if (renderToken != _renderVersion)
                        return;

                    for (var r = s0; r < end; r++)
                    {
                        var row = BuildRowView(rowText[r], colWidths, r);
                        BodyStack.Children.Add(row);
                    }

                    // Set to the batch end, so an interrupted run still reports only the rows
                    // really added.
                    _rowsDisplayed = end;
                    LoadStatus.Text = $"Grid tayyar ho raha hai ({_rowsDisplayed:N0}/{rowText.Length:N0})…";
                });

                // The overlay is hidden after the first batch, so the user sees rows while the
                // rest keep loading.
                if (start == 0)
                {
                    await MainThread.InvokeOnMainThreadAsync(() =>
                    {
                        if (renderToken == _renderVersion)
                            ShowLoading(false);
                    });
                }

                // A short pause between batches lets the UI thread take input and redraw.
                // Continuing off the UI thread is fine because all UI work is dispatched.
                if (end < rowText.Length)
                    await Task.Delay(8).ConfigureAwait(false);
            }
        }
        finally
        {
            // This runs on break and on exceptions as well, but only the current rebuild touches
            // the overlay and footer.
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                if (renderToken != _renderVersion)
                    return;

                ShowLoading(false);
                UpdateFooter();
            });
        }
    }

    private void BuildHeaderRow(string[] colNames, IReadOnlyList<double> colWidths)
    {
        HeaderContent.BackgroundColor = HeaderBg;
        HeaderContent.Children.Clear();

        for (var c = 0; c < colNames.Length; c++)
        {
            HeaderContent.Children.Add(new Label
            {
                Text = colNames[c],
                TextColor = Colors.White,
                FontAttributes = FontAttributes.Bold,
                FontSize = 12,
                WidthRequest = colWidths[c],
                Padding = new Thickness(8, 8),
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalTextAlignment = TextAlignment.Center
            });
        }
    }

    private static View BuildRowView(string[] cells, IReadOnlyList<double> colWidths, int rowIndex)
    {
        // Rows have a fixed height of 38. Even indices are white and odd ones take the alternate
        // shade, so row 0 is white.
        var rowStack = new HorizontalStackLayout
        {
            Spacing = 0,
            HeightRequest = 38,
            BackgroundColor = rowIndex % 2 == 0 ? Colors.White : RowAltBg
        };

        // cells and colWidths are index-aligned, since both were built from the same column count.
        for (var c = 0; c < cells.Length; c++)
        {
            rowStack.Children.Add(new Label
            {
                Text = cells[c],
                TextColor = CellFg,
                FontSize = 12,
                WidthRequest = colWidths[c],
                Padding = new Thickness(8, 6),
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalTextAlignment = TextAlignment.Center
            });
        }

        return rowStack;
    }

    private void SetEmpty()
    {
        _displayTruncated = false;
        _rowsDisplayed = 0;
        _rowsInSourceTable = 0;

        HeaderHScroll.IsVisible = false;
        BodyStack.Children.Clear();
        EmptyLabel.IsVisible = true;
        // Counts the source rows, so a table that has rows but no columns still reports them.
        FooterLabel.Text = Source is not null ? $"{Source?.Rows.Count ?? 0} row(s)" : "0 rows";
        FooterLabel.IsVisible = ShowFooter;
    }

    private void ShowLoading(bool on, string? message = null)
    {
        LoadingOverlay.IsVisible = on;
        LoadIndicator.IsRunning = on;
        if (on && !string.IsNullOrEmpty(message))
            LoadStatus.Text = message;
    }

    private void OnBodyScrolled(object? sender, ScrolledEventArgs e)
    {
        // Skipped until the header has been built and shown, since there is nothing to sync before
        // then.
        if (_tableWidth <= 0 || !HeaderHScroll.IsVisible)
            return;
        var x = e.ScrollX;
        if (double.IsNaN(x))
            return;
        var h = HeaderHScroll;
        // The 0.5 tolerance stops repeated header scrolls for sub-pixel drift. The scroll is not
        // animated and not awaited.
        if (Math.Abs(h.ScrollX - x) > 0.5)
            h.ScrollToAsync(x, 0, false);
    }

    /// <summary>
    /// Widths depend only on the column type, then on the header's name length, never on cell
    /// contents. A decimal column gets 90, and a string column named with 11 characters gets 140.
    /// </summary>
    private static double GuessColumnWidthDps(DataTable t, int col)
    {
        var name = t.Columns[col].ColumnName ?? "";
        var type = t.Columns[col].DataType;

        if (type == typeof(DateTime))
            return 110d;

        if (type == typeof(decimal) || type == typeof(double) || type == typeof(int) || type == typeof(long))
            return 90d;

        if (name.Length <= 4)
            return 80d;

        if (name.Length <= 8)
            return 110d;

        if (name.Length <= 14)
            return 140d;

        return 180d;
    }

    /// <summary>
    /// Both the column type and the runtime value must match before special formatting applies. A
    /// mismatch falls back to ToString.
    /// </summary>
    private static string FormatCell(object? value, Type type)
    {
        if (value is null or DBNull)
            return "";

        // A default DateTime is shown blank rather than as year 1.
        if (type == typeof(DateTime) && value is DateTime dt)
            return dt == default ? "" : dt.ToString("dd MMM yyyy");

        // N2 uses the current culture, so 1234.5 might appear as 1,234.50.
        if (type == typeof(decimal) && value is decimal dec)
            return dec.ToString("N2");

        if (type == typeof(double) && value is double dbl)
            return dbl.ToString("N2");

        return value.ToString() ?? "";
    }
}
