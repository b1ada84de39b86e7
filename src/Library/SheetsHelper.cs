using Google.Apis.Sheets.v4;
using Google.Apis.Sheets.v4.Data;
using System.Data;
using System.Text.RegularExpressions;
using static Google.Apis.Sheets.v4.SpreadsheetsResource.ValuesResource.GetRequest;

namespace RenlaTo.Commands.GoogleWorkspace.Library
{
    /// <summary>
    /// Range, sheet and format rules shared by the Sheets commands, and thin wrappers that run
    /// their requests synchronously.
    /// </summary>
    public static class SheetsHelper
    {
        /// <summary>
        /// The last column a sheet can have; an open end ("B3:") is read up to it, which the
        /// service answers with the filled cells only.
        /// </summary>
        private const string LastSheetsColumn = "ZZZ";

        public static ValueRange GetValuesRequest(SheetsService service, string spreadsheetId, string range, MajorDimensionEnum majorDimension)
        {
            var request = service.Spreadsheets.Values.Get(spreadsheetId, range);
            request.MajorDimension = majorDimension;
            return request.Execute();
        }

        /// <summary>
        /// Checks an A1 range and qualifies it with the sheet name. A start without a row number
        /// starts on row 1 ("A:H" gives "A1:H"), and an open end ("B3:") runs to the last column.
        /// </summary>
        public static string ValidateRange(string sheetName, string range)
        {
            var parts = (range ?? string.Empty).Trim().Split(':');
            if (parts.Length > 2 || !Regex.IsMatch(parts[0], @"^[A-Za-z]+\d*$") || (parts.Length == 2 && !Regex.IsMatch(parts[1], @"^([A-Za-z]+\d*|\d+)?$")))
                throw new ArgumentException($"The range '{range}' is not a valid A1 range.");

            var start = Regex.IsMatch(parts[0], @"\d") ? parts[0] : parts[0] + "1";
            if (parts.Length == 1)
                return sheetName + "!" + start;
            return sheetName + "!" + start + ":" + (parts[1] == string.Empty ? LastSheetsColumn : parts[1]);
        }

        public static int? GetSheetId(Spreadsheet spreadsheet, string sheetName)
        {
            var sheet = spreadsheet.Sheets.FirstOrDefault(s => s.Properties.Title == sheetName);
            if (sheet == null)
                throw new ArgumentException($"The sheet '{sheetName}' was not found in the spreadsheet.");
            return sheet.Properties.SheetId;
        }

        public static void UpdateSpreadsheetRequest(Request request, SheetsService service, Spreadsheet spreadsheet)
        {
            var body = new BatchUpdateSpreadsheetRequest { Requests = new List<Request> { request } };
            service.Spreadsheets.BatchUpdate(body, spreadsheet.SpreadsheetId).Execute();
        }

        /// <summary>
        /// The one-based number of a column: "A" is 1, "Z" 26, "AA" 27.
        /// </summary>
        public static int NumberFromSheetsColumn(string column)
        {
            int number = 0;
            foreach (char c in column.ToUpperInvariant())
                number = number * 26 + (c - 'A' + 1);
            return number;
        }

        /// <summary>
        /// The number format pattern of a Format Range data type: Number, Currency and Percentage
        /// take the thousands separator ("Yes"/"No") and the number of decimals; Date and Time take
        /// their format; Text gives "@", General none, and any other text is a custom pattern.
        /// </summary>
        public static string SetFormatPattern(string dataType, string format = "No", int decimals = 0)
        {
            var number = (format == "Yes" ? "#,##0" : "0") + (decimals > 0 ? "." + new string('0', decimals) : string.Empty);
            switch (dataType)
            {
                case "Number":
                    return number;
                case "Currency":
                    return "$" + number;
                case "Percentage":
                    return number + "%";
                case "Date":
                case "Time":
                    return format;
                case "Text":
                    return "@";
                case "General":
                    return string.Empty;
                default:
                    return dataType;
            }
        }

        /// <summary>
        /// Builds a DataTable from rows of values. With "Yes" the first row names the columns (a
        /// repeated or empty name gets a default one); rows shorter than the widest row are filled
        /// with empty cells.
        /// </summary>
        public static DataTable GetRangeToDataTable(List<List<object>> values, string addHeaders)
        {
            var dataTable = new DataTable();
            if (values == null || values.Count == 0)
                return dataTable;

            bool headers = addHeaders == "Yes";
            int columnCount = values.Max(row => row.Count);
            for (int i = 0; i < columnCount; i++)
                dataTable.Columns.Add(headers && i < values[0].Count && !dataTable.Columns.Contains(values[0][i]?.ToString()) ? values[0][i]?.ToString() : null);

            foreach (var row in values.Skip(headers ? 1 : 0))
            {
                var dataRow = dataTable.NewRow();
                for (int i = 0; i < columnCount; i++)
                    dataRow[i] = i < row.Count ? row[i]?.ToString() ?? string.Empty : string.Empty;
                dataTable.Rows.Add(dataRow);
            }
            return dataTable;
        }

        /// <summary>
        /// The zero-based sheet row indexes of the duplicate rows between startRow and endRow (the
        /// table's first row is sheet row startRow), comparing the given sheet column letter (the
        /// table's first column is sheet column number startColumn) or, when it is empty, whole rows.
        /// "Keep First" keeps the first of each group, any other value the last. The indexes come
        /// from the bottom up, so deleting them one by one keeps the rest valid.
        /// </summary>
        public static List<int> GetDuplicateRowsIndex(DataTable dataTable, string columnLetter, string keepRows, int startRow, int endRow, int startColumn = 1)
        {
            int rowCount = Math.Min(dataTable.Rows.Count, endRow - startRow + 1);
            int column = string.IsNullOrEmpty(columnLetter) ? -1 : NumberFromSheetsColumn(columnLetter) - startColumn;
            var rows = Enumerable.Range(0, Math.Max(rowCount, 0));
            if (keepRows != "Keep First")
                rows = rows.Reverse();

            var seen = new HashSet<string>();
            var duplicates = new List<int>();
            foreach (int i in rows)
            {
                var cells = dataTable.Rows[i].ItemArray.Select(cell => cell.ToString()).ToList();
                var key = column < 0 ? string.Join("\u001f", cells) : (column < cells.Count ? cells[column] : string.Empty);
                if (!seen.Add(key))
                    duplicates.Add(startRow - 1 + i);
            }
            return duplicates.OrderByDescending(index => index).ToList();
        }
    }
}
