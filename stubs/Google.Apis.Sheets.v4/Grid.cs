// Stand-in for Google's Sheets client library, working on the local data folder (GOOGLE_WORKSPACE_DATA).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Google.Apis.Sheets.v4.Data;
using Google.Apis.Stubs;

namespace Google.Apis.Sheets.v4
{
    /// <summary>
    /// The cells of a sheet, kept in one GridData block from A1 (Sheet.Data[0].RowData[row].Values[column]),
    /// and the grid size in Properties.GridProperties: 1000 rows x 26 columns as a new sheet has, growing when
    /// values are written beyond it.
    /// </summary>
    internal static class Grid
    {
        public const int DefaultRows = 1000, DefaultColumns = 26;

        /// <summary>Merges the sheet's blocks of cells into one from A1 and makes the grid size cover them.</summary>
        public static void Normalize(Sheet sheet)
        {
            var rows = new List<RowData>();
            foreach (var block in sheet.Data ?? new List<GridData>())
            {
                var blockRows = block?.RowData ?? new List<RowData>();
                for (int i = 0; i < blockRows.Count; i++)
                {
                    var cells = blockRows[i]?.Values ?? new List<CellData>();
                    for (int j = 0; j < cells.Count; j++)
                        if (cells[j] != null)
                            Put(rows, (block.StartRow ?? 0) + i, (block.StartColumn ?? 0) + j, cells[j]);
                }
            }
            sheet.Data = new List<GridData> { new GridData { RowData = rows } };
            var grid = sheet.Properties.GridProperties = sheet.Properties.GridProperties ?? new GridProperties();
            grid.RowCount = Math.Max(grid.RowCount ?? DefaultRows, rows.Count);
            grid.ColumnCount = Math.Max(grid.ColumnCount ?? DefaultColumns, rows.Select(r => r.Values.Count).DefaultIfEmpty(0).Max());
        }

        public static int RowCount(Sheet sheet) => sheet.Properties.GridProperties.RowCount.Value;

        public static int ColumnCount(Sheet sheet) => sheet.Properties.GridProperties.ColumnCount.Value;

        static List<RowData> Rows(Sheet sheet) => (List<RowData>)sheet.Data[0].RowData;

        static List<CellData> Cells(RowData row) => (List<CellData>)row.Values;

        /// <summary>The cell, or null when nothing was ever kept there.</summary>
        public static CellData Get(Sheet sheet, int row, int column)
        {
            var rows = Rows(sheet);
            if (row >= rows.Count) return null;
            var cells = Cells(rows[row]);
            return column < cells.Count ? cells[column] : null;
        }

        /// <summary>The cell, made (and the grid grown) when there is none yet.</summary>
        public static CellData At(Sheet sheet, int row, int column)
        {
            var grid = sheet.Properties.GridProperties;
            grid.RowCount = Math.Max(grid.RowCount.Value, row + 1);
            grid.ColumnCount = Math.Max(grid.ColumnCount.Value, column + 1);
            return Get(sheet, row, column) ?? Put(Rows(sheet), row, column, new CellData());
        }

        static CellData Put(List<RowData> rows, int row, int column, CellData cell)
        {
            while (rows.Count <= row) rows.Add(new RowData { Values = new List<CellData>() });
            var cells = Cells(rows[row]) ?? (List<CellData>)(rows[row].Values = new List<CellData>());
            while (cells.Count <= column) cells.Add(new CellData());
            return cells[column] = cell;
        }

        /// <summary>The number of rows and columns from A1 that hold values (and, when asked, formats).</summary>
        public static (int Rows, int Columns) Extent(Sheet sheet, bool withFormats = false)
        {
            int rowsUsed = 0, columnsUsed = 0;
            var rows = Rows(sheet);
            for (int r = 0; r < rows.Count; r++)
            {
                var cells = Cells(rows[r]);
                for (int c = cells.Count - 1; c >= 0; c--)
                {
                    if (!HasValue(cells[c]) && !(withFormats && (cells[c]?.UserEnteredFormat != null || cells[c]?.EffectiveFormat != null))) continue;
                    rowsUsed = r + 1;
                    columnsUsed = Math.Max(columnsUsed, c + 1);
                    break;
                }
            }
            return (rowsUsed, columnsUsed);
        }

        public static void InsertRows(Sheet sheet, int start, int count)
        {
            var rows = Rows(sheet);
            if (start < rows.Count)
                rows.InsertRange(start, Enumerable.Range(0, count).Select(_ => new RowData { Values = new List<CellData>() }));
            sheet.Properties.GridProperties.RowCount += count;
        }

        public static void DeleteRows(Sheet sheet, int start, int end)
        {
            var rows = Rows(sheet);
            if (start < rows.Count)
                rows.RemoveRange(start, Math.Min(end, rows.Count) - start);
            sheet.Properties.GridProperties.RowCount -= end - start;
        }

        public static void InsertColumns(Sheet sheet, int start, int count)
        {
            foreach (var cells in Rows(sheet).Select(Cells))
                if (start < cells.Count)
                    cells.InsertRange(start, Enumerable.Range(0, count).Select(_ => new CellData()));
            sheet.Properties.GridProperties.ColumnCount += count;
        }

        public static void DeleteColumns(Sheet sheet, int start, int end)
        {
            foreach (var cells in Rows(sheet).Select(Cells))
                if (start < cells.Count)
                    cells.RemoveRange(start, Math.Min(end, cells.Count) - start);
            sheet.Properties.GridProperties.ColumnCount -= end - start;
        }

        public static bool HasValue(CellData cell)
        {
            var value = cell?.UserEnteredValue;
            return value != null && (value.StringValue != null || value.NumberValue.HasValue || value.BoolValue.HasValue || value.FormulaValue != null);
        }

        /// <summary>
        /// Writes a value as the service takes it. USER_ENTERED parses numbers and TRUE/FALSE and keeps text starting
        /// with "=" as a formula (not calculated); RAW keeps text as text. "" clears the value; null leaves the cell as it is.
        /// </summary>
        public static void SetValue(CellData cell, object value, bool userEntered)
        {
            switch (value)
            {
                case null:
                    return;
                case string text when text.Length == 0:
                    cell.UserEnteredValue = null;
                    cell.FormattedValue = null;
                    return;
                case string text when userEntered && text.StartsWith("="):
                    cell.UserEnteredValue = new ExtendedValue { FormulaValue = text };
                    cell.FormattedValue = text;
                    return;
                case string text when userEntered && (text.Equals("TRUE", StringComparison.OrdinalIgnoreCase) || text.Equals("FALSE", StringComparison.OrdinalIgnoreCase)):
                    SetValue(cell, text.Equals("TRUE", StringComparison.OrdinalIgnoreCase), userEntered);
                    return;
                case string text when userEntered && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double number) && !double.IsNaN(number) && !double.IsInfinity(number):
                    cell.UserEnteredValue = new ExtendedValue { NumberValue = number };
                    cell.FormattedValue = text.Trim();
                    return;
                case string text:
                    cell.UserEnteredValue = new ExtendedValue { StringValue = text };
                    cell.FormattedValue = text;
                    return;
                case bool flag:
                    cell.UserEnteredValue = new ExtendedValue { BoolValue = flag };
                    cell.FormattedValue = flag ? "TRUE" : "FALSE";
                    return;
                case sbyte _: case byte _: case short _: case ushort _: case int _: case uint _:
                case long _: case ulong _: case float _: case double _: case decimal _:
                    cell.UserEnteredValue = new ExtendedValue { NumberValue = Convert.ToDouble(value, CultureInfo.InvariantCulture) };
                    cell.FormattedValue = Convert.ToString(value, CultureInfo.InvariantCulture);
                    return;
                default:
                    SetValue(cell, Convert.ToString(value, CultureInfo.InvariantCulture), userEntered);
                    return;
            }
        }

        /// <summary>The text the cell shows: numbers as entered, TRUE/FALSE, formulas as entered; "" when empty.</summary>
        public static string Text(CellData cell)
        {
            if (!HasValue(cell)) return string.Empty;
            if (cell.FormattedValue != null) return cell.FormattedValue;
            var value = cell.UserEnteredValue;
            if (value.FormulaValue != null) return value.FormulaValue;
            if (value.StringValue != null) return value.StringValue;
            if (value.BoolValue.HasValue) return value.BoolValue.Value ? "TRUE" : "FALSE";
            return value.NumberValue.Value.ToString("R", CultureInfo.InvariantCulture);
        }

        /// <summary>The cell's value as its type: a whole number as long, other numbers as double, bool, text, or the formula text.</summary>
        public static object Unformatted(CellData cell)
        {
            if (!HasValue(cell)) return string.Empty;
            var value = cell.UserEnteredValue;
            if (value.FormulaValue != null) return value.FormulaValue;
            if (value.StringValue != null) return value.StringValue;
            if (value.BoolValue.HasValue) return value.BoolValue.Value;
            var number = value.NumberValue.Value;
            return number == Math.Floor(number) && Math.Abs(number) < 1e15 ? (object)(long)number : number;
        }

        /// <summary>The format the cell shows with: its user-entered format, on a white background unless one is set.</summary>
        public static CellFormat Effective(CellFormat userEnteredFormat)
        {
            var format = StubData.Copy(userEnteredFormat) ?? new CellFormat();
            format.BackgroundColor = format.BackgroundColor ?? new Color { Red = 1, Green = 1, Blue = 1 };
            return format;
        }
    }
}
