// Stand-in for Google's Sheets client library, working on the local data folder (GOOGLE_WORKSPACE_DATA).
using System;
using System.Text;
using System.Text.RegularExpressions;
using Google.Apis.Sheets.v4.Data;

namespace Google.Apis.Sheets.v4
{
    /// <summary>
    /// A range in A1 notation: "Sheet1", "Sheet1!B2", "Sheet1!A1:C3", "Sheet1!A:C", "Sheet1!A1:C", "Sheet1!B3:",
    /// "'My Sheet'!A1", or without a sheet name ("A1:C3") meaning the first sheet. Indexes are zero-based
    /// and inclusive; an end with no row or column is Open, running to the sheet's edge.
    /// </summary>
    internal sealed class A1Range
    {
        public const int Open = int.MaxValue;
        static readonly Regex Endpoint = new Regex(@"^([A-Za-z]{0,3})([0-9]*)$");

        public string Text { get; private set; }
        public Sheet Sheet { get; private set; }
        public int Row { get; private set; }
        public int Column { get; private set; }
        public int EndRow { get; private set; }
        public int EndColumn { get; private set; }
        public bool WholeSheet { get; private set; }
        public bool SingleCell => Row == EndRow && Column == EndColumn;

        /// <summary>Parses the range against the spreadsheet's sheets; 400 "Unable to parse range" when it names none.</summary>
        public static A1Range Parse(Spreadsheet spreadsheet, string text)
        {
            var error = SheetsStore.BadRequest("Unable to parse range: " + text);
            text = (text ?? string.Empty).Trim();
            string title, cells;
            if (text.StartsWith("'"))
            {
                var name = new StringBuilder();
                int i = 1;
                for (; i < text.Length; i++)
                {
                    if (text[i] != '\'') name.Append(text[i]);
                    else if (i + 1 < text.Length && text[i + 1] == '\'') name.Append(text[++i]);
                    else break;
                }
                if (i >= text.Length) throw error;
                var rest = text.Substring(i + 1);
                if (rest.Length > 0 && rest[0] != '!') throw error;
                title = name.ToString();
                cells = rest.Length == 0 ? null : rest.Substring(1);
            }
            else if (text.Contains("!"))
            {
                title = text.Substring(0, text.LastIndexOf('!'));
                cells = text.Substring(text.LastIndexOf('!') + 1);
            }
            else if (SheetsStore.SheetByTitle(spreadsheet, text) != null)
            {
                title = text;
                cells = null;
            }
            else
            {
                title = null;
                cells = text;
            }

            var sheet = title == null ? (spreadsheet.Sheets.Count > 0 ? spreadsheet.Sheets[0] : null) : SheetsStore.SheetByTitle(spreadsheet, title);
            if (sheet == null) throw error;
            var range = new A1Range { Text = text, Sheet = sheet, EndRow = Open, EndColumn = Open };
            if (cells == null)
            {
                range.WholeSheet = true;
                return range;
            }

            var parts = cells.Split(':');
            if (parts.Length > 2 || parts[0].Length == 0) throw error;
            var start = Endpoint.Match(parts[0]);
            if (!start.Success) throw error;
            range.Column = start.Groups[1].Length > 0 ? ColumnIndex(start.Groups[1].Value) : 0;
            range.Row = start.Groups[2].Length > 0 ? RowIndex(start.Groups[2].Value, error) : 0;
            if (parts.Length == 1)
            {
                // A lone endpoint must be a cell: "B2", not "B" or "2".
                if (start.Groups[1].Length == 0 || start.Groups[2].Length == 0) throw error;
                range.EndRow = range.Row;
                range.EndColumn = range.Column;
                return range;
            }
            var end = Endpoint.Match(parts[1]);
            if (!end.Success) throw error;
            if (end.Groups[1].Length > 0) range.EndColumn = ColumnIndex(end.Groups[1].Value);
            if (end.Groups[2].Length > 0) range.EndRow = RowIndex(end.Groups[2].Value, error);
            // "C3:A1" means "A1:C3".
            if (range.EndRow < range.Row) { var r = range.Row; range.Row = range.EndRow; range.EndRow = r; }
            if (range.EndColumn < range.Column) { var c = range.Column; range.Column = range.EndColumn; range.EndColumn = c; }
            return range;
        }

        /// <summary>The range's bounds cut to the sheet's grid; 400 when it starts outside the grid.</summary>
        public (int Row, int Column, int EndRow, int EndColumn) WithinGrid()
        {
            int rows = Grid.RowCount(Sheet), columns = Grid.ColumnCount(Sheet);
            if (Row >= rows || Column >= columns)
                throw SheetsStore.BadRequest($"Range ({Text}) exceeds grid limits. Max rows: {rows}, max columns: {columns}");
            return (Row, Column, Math.Min(EndRow, rows - 1), Math.Min(EndColumn, columns - 1));
        }

        /// <summary>The sheet-qualified A1 text of a block, e.g. "Sheet1!A1:C3", or "Sheet1!B2" for one cell.</summary>
        public static string Format(Sheet sheet, int row, int column, int endRow, int endColumn)
        {
            var text = Quote(sheet.Properties.Title) + "!" + ColumnName(column) + (row + 1);
            return row == endRow && column == endColumn ? text : text + ":" + ColumnName(endColumn) + (endRow + 1);
        }

        /// <summary>The title as it stands in a range: quoted when it holds anything but letters, digits and underscores.</summary>
        public static string Quote(string title)
            => Regex.IsMatch(title ?? string.Empty, @"^[A-Za-z_][A-Za-z0-9_]*$") ? title : "'" + (title ?? string.Empty).Replace("'", "''") + "'";

        /// <summary>"A" for 0, "Z" for 25, "AA" for 26.</summary>
        public static string ColumnName(int column)
        {
            var name = string.Empty;
            for (int n = column + 1; n > 0; n = (n - 1) / 26)
                name = (char)('A' + (n - 1) % 26) + name;
            return name;
        }

        static int ColumnIndex(string letters)
        {
            int number = 0;
            foreach (char c in letters.ToUpperInvariant())
                number = number * 26 + (c - 'A' + 1);
            return number - 1;
        }

        static int RowIndex(string digits, Exception error)
        {
            if (!int.TryParse(digits, out int row) || row < 1) throw error;
            return row - 1;
        }
    }
}
