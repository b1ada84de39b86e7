// Stand-in for Google's Sheets client library, working on the local data folder (GOOGLE_WORKSPACE_DATA).
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Apis.Sheets.v4.Data;
using Google.Apis.Stubs;

namespace Google.Apis.Sheets.v4
{
    /// <summary>
    /// Spreadsheets kept as sheets/&lt;spreadsheetId&gt;.json, each the Spreadsheet data model with its
    /// cells in Sheets[].Data. Every load gives a private copy, so a request that fails is simply not saved.
    /// </summary>
    internal static class SheetsStore
    {
        public const string Service = "sheets";
        const string Kind = "sheets";
        static readonly Random Random = new Random();

        public static Spreadsheet Load(string spreadsheetId)
        {
            var spreadsheet = StubData.Load<Spreadsheet>(Service, Kind, spreadsheetId);
            spreadsheet.SpreadsheetId = spreadsheetId;
            spreadsheet.Properties = spreadsheet.Properties ?? new SpreadsheetProperties();
            spreadsheet.Sheets = (spreadsheet.Sheets ?? new List<Sheet>()).Where(s => s != null).ToList();
            // A file put there by hand may leave out ids, titles, grid sizes, or split its cells in several blocks.
            foreach (var sheet in spreadsheet.Sheets)
                sheet.Properties = sheet.Properties ?? new SheetProperties();
            foreach (var sheet in spreadsheet.Sheets)
            {
                sheet.Properties.SheetId = sheet.Properties.SheetId ?? NewSheetId(spreadsheet);
                sheet.Properties.Title = sheet.Properties.Title ?? NewTitle(spreadsheet);
                Grid.Normalize(sheet);
            }
            Reindex(spreadsheet);
            return spreadsheet;
        }

        public static void Save(Spreadsheet spreadsheet) => StubData.Save(Kind, spreadsheet.SpreadsheetId, spreadsheet);

        /// <summary>A copy with the sheets' properties only, as Get answers without grid data.</summary>
        public static Spreadsheet WithoutGridData(this Spreadsheet spreadsheet)
        {
            var copy = StubData.Copy(spreadsheet);
            foreach (var sheet in copy.Sheets)
                sheet.Data = null;
            return copy;
        }

        public static void Reindex(Spreadsheet spreadsheet)
        {
            for (int i = 0; i < spreadsheet.Sheets.Count; i++)
                spreadsheet.Sheets[i].Properties.Index = i;
        }

        public static Sheet NewSheet(SheetProperties properties)
        {
            properties.GridProperties = properties.GridProperties ?? new GridProperties();
            properties.GridProperties.RowCount = properties.GridProperties.RowCount ?? Grid.DefaultRows;
            properties.GridProperties.ColumnCount = properties.GridProperties.ColumnCount ?? Grid.DefaultColumns;
            return new Sheet { Properties = properties, Data = new List<GridData> { new GridData { RowData = new List<RowData>() } } };
        }

        /// <summary>The sheet with the given id; 400 when there is none.</summary>
        public static Sheet SheetById(Spreadsheet spreadsheet, int? sheetId, string messagePrefix = "")
        {
            var sheet = spreadsheet.Sheets.FirstOrDefault(s => s.Properties.SheetId == sheetId);
            if (sheet == null)
                throw BadRequest(messagePrefix + "No grid with id: " + (sheetId?.ToString() ?? "(none)"));
            return sheet;
        }

        /// <summary>The sheet with the given title (compared ignoring case, as the service does), or null.</summary>
        public static Sheet SheetByTitle(Spreadsheet spreadsheet, string title)
            => spreadsheet.Sheets.FirstOrDefault(s => s.Properties.Title == title)
               ?? spreadsheet.Sheets.FirstOrDefault(s => string.Equals(s.Properties.Title, title, StringComparison.OrdinalIgnoreCase));

        public static int NewSheetId(Spreadsheet spreadsheet)
        {
            lock (Random)
            {
                int id;
                do id = Random.Next(1, int.MaxValue);
                while (spreadsheet.Sheets.Any(s => s.Properties?.SheetId == id));
                return id;
            }
        }

        /// <summary>"Sheet&lt;n&gt;" with the first n not taken, counting from the number of sheets + 1.</summary>
        public static string NewTitle(Spreadsheet spreadsheet)
        {
            for (int n = spreadsheet.Sheets.Count + 1; ; n++)
                if (SheetByTitle(spreadsheet, "Sheet" + n) == null)
                    return "Sheet" + n;
        }

        public static GoogleApiException BadRequest(string message) => StubData.BadRequest(Service, message);
    }
}
