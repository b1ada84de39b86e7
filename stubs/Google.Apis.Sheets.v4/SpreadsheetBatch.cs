// Stand-in for Google's Sheets client library, working on the local data folder (GOOGLE_WORKSPACE_DATA).
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Apis.Sheets.v4.Data;
using Google.Apis.Stubs;

namespace Google.Apis.Sheets.v4
{
    /// <summary>The requests of one BatchUpdate, applied in order to a loaded spreadsheet; any failure is a 400.</summary>
    internal sealed class SpreadsheetBatch
    {
        readonly Spreadsheet spreadsheet;
        string prefix = string.Empty;

        public SpreadsheetBatch(Spreadsheet spreadsheet)
        {
            this.spreadsheet = spreadsheet;
        }

        public Response Apply(Request request, int index)
        {
            var reply = new Response();
            prefix = $"Invalid requests[{index}]";
            // Only these seven request kinds are handled. A request of any other kind, such as
            // updateCells or mergeCells, reaches the final throw and fails with "No request set.",
            // while the Sheets API applies it.
            if (request?.AddSheet != null)
                reply.AddSheet = AddSheet(Named("addSheet", request.AddSheet));
            else if (request?.DeleteSheet != null)
                DeleteSheet(Named("deleteSheet", request.DeleteSheet));
            else if (request?.UpdateSheetProperties != null)
                UpdateSheetProperties(Named("updateSheetProperties", request.UpdateSheetProperties));
            else if (request?.InsertDimension != null)
                Dimension(Named("insertDimension", request.InsertDimension).Range, insert: true);
            else if (request?.DeleteDimension != null)
                Dimension(Named("deleteDimension", request.DeleteDimension).Range, insert: false);
            else if (request?.FindReplace != null)
                reply.FindReplace = FindReplace(Named("findReplace", request.FindReplace));
            else if (request?.RepeatCell != null)
                RepeatCell(Named("repeatCell", request.RepeatCell));
            else
                throw Fail("No request set.");
            return reply;
        }

        /// <summary>Names the request kind in the error messages that follow.</summary>
        T Named<T>(string kind, T request)
        {
            prefix += "." + kind;
            return request;
        }

        GoogleApiException Fail(string message) => SheetsStore.BadRequest(prefix + ": " + message);

        Sheet SheetById(int? sheetId) => SheetsStore.SheetById(spreadsheet, sheetId, prefix + ": ");

        void CheckTitle(string title, Sheet except)
        {
            if (string.IsNullOrEmpty(title))
                throw Fail("A sheet's title must not be empty.");
            var holder = SheetsStore.SheetByTitle(spreadsheet, title);
            if (holder != null && holder != except)
                throw Fail($"A sheet with the name \"{title}\" already exists. Please enter another name.");
        }

        AddSheetResponse AddSheet(AddSheetRequest request)
        {
            var properties = StubData.Copy(request.Properties) ?? new SheetProperties();
            properties.Title = properties.Title ?? SheetsStore.NewTitle(spreadsheet);
            CheckTitle(properties.Title, null);
            if (properties.SheetId.HasValue && spreadsheet.Sheets.Any(s => s.Properties.SheetId == properties.SheetId))
                throw Fail($"A sheet with id {properties.SheetId} already exists.");
            properties.SheetId = properties.SheetId ?? SheetsStore.NewSheetId(spreadsheet);
            var sheet = SheetsStore.NewSheet(properties);
            spreadsheet.Sheets.Insert(Math.Max(0, Math.Min(properties.Index ?? spreadsheet.Sheets.Count, spreadsheet.Sheets.Count)), sheet);
            SheetsStore.Reindex(spreadsheet);
            return new AddSheetResponse { Properties = StubData.Copy(sheet.Properties) };
        }

        void DeleteSheet(DeleteSheetRequest request)
        {
            var sheet = SheetById(request.SheetId);
            if (spreadsheet.Sheets.Count == 1)
                throw Fail("You can't remove all the sheets in a document.");
            spreadsheet.Sheets.Remove(sheet);
            SheetsStore.Reindex(spreadsheet);
        }

        /// <summary>Fields names what to change: "title" and "index" are supported.</summary>
        void UpdateSheetProperties(UpdateSheetPropertiesRequest request)
        {
            var properties = request.Properties ?? throw Fail("properties is required.");
            var sheet = SheetById(properties.SheetId);
            // Besides title and index, every field fails here with a 400, including the "*"
            // wildcard and fields such as hidden or tabColor. The Sheets API updates those fields.
            var fields = Fields(request.Fields);
            foreach (var field in fields)
            {
                switch (field)
                {
                    case "title":
                        CheckTitle(properties.Title, sheet);
                        sheet.Properties.Title = properties.Title;
                        break;
                    case "index":
                        spreadsheet.Sheets.Remove(sheet);
                        spreadsheet.Sheets.Insert(Math.Max(0, Math.Min(properties.Index ?? 0, spreadsheet.Sheets.Count)), sheet);
                        SheetsStore.Reindex(spreadsheet);
                        break;
                    default:
                        throw Fail($"Unsupported field in fields: '{field}'.");
                }
            }
        }

        /// <summary>Inserts or deletes rows or columns [StartIndex, EndIndex); cells below or to the right shift.</summary>
        void Dimension(DimensionRange range, bool insert)
        {
            if (range == null)
                throw Fail("range is required.");
            var sheet = SheetById(range.SheetId);
            bool rows = range.Dimension == "ROWS";
            if (!rows && range.Dimension != "COLUMNS")
                throw Fail("range.dimension must be ROWS or COLUMNS.");
            int size = rows ? Grid.RowCount(sheet) : Grid.ColumnCount(sheet);
            string what = rows ? "row" : "column";
            int start = range.StartIndex ?? 0, end = range.EndIndex ?? size;
            if (start < 0 || end <= start)
                throw Fail($"The range's end index ({end}) must be greater than its start index ({start}), which must not be negative.");
            if (insert)
            {
                if (start > size)
                    throw Fail($"Cannot insert at {what} index {start}: the sheet has only {size} {what}s.");
                if (rows) Grid.InsertRows(sheet, start, end - start);
                else Grid.InsertColumns(sheet, start, end - start);
                return;
            }
            if (end > size)
                throw Fail($"Cannot delete a {what} that doesn't exist. Tried to delete {what} index {end - 1} but there are only {size} {what}s.");
            if (start == 0 && end == size)
                throw Fail($"You can't delete all the {what}s on the sheet.");
            if (rows) Grid.DeleteRows(sheet, start, end);
            else Grid.DeleteColumns(sheet, start, end);
        }

        /// <summary>Replaces Find in the values (not formulas) of the range's cells; a changed value is read again as if typed.</summary>
        FindReplaceResponse FindReplace(FindReplaceRequest request)
        {
            if (string.IsNullOrEmpty(request.Find))
                throw Fail("find must not be empty.");
            // Range is required here, and the request's sheetId and allSheets are never read,
            // while the Sheets API accepts any one of range, sheetId or allSheets. SearchByRegex
            // and IncludeFormulas are not read either, so Find is matched as plain text and
            // formula cells are skipped.
            var (sheet, row, column, endRow, endColumn) = Cells(request.Range ?? throw Fail("range is required."));
            var comparison = request.MatchCase == true ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            int valuesChanged = 0, occurrencesChanged = 0;
            for (int r = row; r < endRow; r++)
            {
                for (int c = column; c < endColumn; c++)
                {
                    var cell = Grid.Get(sheet, r, c);
                    if (!Grid.HasValue(cell) || cell.UserEnteredValue.FormulaValue != null) continue;
                    var text = Grid.Text(cell);
                    string replaced;
                    int occurrences = 0;
                    if (request.MatchEntireCell == true)
                    {
                        if (!string.Equals(text, request.Find, comparison)) continue;
                        replaced = request.Replacement ?? string.Empty;
                        occurrences = 1;
                    }
                    else
                    {
                        var builder = new System.Text.StringBuilder();
                        int from = 0;
                        for (int at; (at = text.IndexOf(request.Find, from, comparison)) >= 0; from = at + request.Find.Length, occurrences++)
                            builder.Append(text, from, at - from).Append(request.Replacement ?? string.Empty);
                        if (occurrences == 0) continue;
                        replaced = builder.Append(text, from, text.Length - from).ToString();
                    }
                    Grid.SetValue(cell, replaced, userEntered: true);
                    valuesChanged++;
                    occurrencesChanged += occurrences;
                }
            }
            // Only valuesChanged and occurrencesChanged are filled, whereas the Sheets API also
            // reports rowsChanged, sheetsChanged and formulasChanged.
            return new FindReplaceResponse { ValuesChanged = valuesChanged, OccurrencesChanged = occurrencesChanged };
        }

        /// <summary>
        /// Sets Cell's user-entered format over the range under the Fields mask: "userEnteredFormat" (all of it) or
        /// "userEnteredFormat.&lt;part&gt;" (numberFormat, backgroundColor, horizontalAlignment, textFormat); a part
        /// the cell does not give is cleared. The effective format follows.
        /// </summary>
        void RepeatCell(RepeatCellRequest request)
        {
            var (sheet, row, column, endRow, endColumn) = Cells(request.Range ?? throw Fail("range is required."));
            var fields = Fields(request.Fields);
            var format = request.Cell?.UserEnteredFormat;
            // Only "userEnteredFormat" and its four listed parts pass this check. Masks such as
            // "*", "userEnteredValue", "note" or deeper paths like
            // "userEnteredFormat.textFormat.bold" fail with a 400 here, while the Sheets API
            // applies them.
            foreach (var field in fields)
                if (field != "userEnteredFormat" && !(field.StartsWith("userEnteredFormat.") && Part(new CellFormat(), format, field.Substring("userEnteredFormat.".Length))))
                    throw Fail($"Unsupported field in fields: '{field}'.");
            for (int r = row; r < endRow; r++)
            {
                for (int c = column; c < endColumn; c++)
                {
                    var cell = Grid.At(sheet, r, c);
                    foreach (var field in fields)
                    {
                        if (field == "userEnteredFormat")
                            cell.UserEnteredFormat = StubData.Copy(format);
                        else
                            Part(cell.UserEnteredFormat = cell.UserEnteredFormat ?? new CellFormat(), format, field.Substring("userEnteredFormat.".Length));
                    }
                    cell.EffectiveFormat = Grid.Effective(cell.UserEnteredFormat);
                }
            }
        }

        /// <summary>Copies one part of a cell format from source (null: clears it); false when the part is not known.</summary>
        static bool Part(CellFormat target, CellFormat source, string part)
        {
            switch (part)
            {
                case "numberFormat": target.NumberFormat = StubData.Copy(source?.NumberFormat); return true;
                case "backgroundColor": target.BackgroundColor = StubData.Copy(source?.BackgroundColor); return true;
                case "horizontalAlignment": target.HorizontalAlignment = source?.HorizontalAlignment; return true;
                case "textFormat": target.TextFormat = StubData.Copy(source?.TextFormat); return true;
                default: return false;
            }
        }

        List<string> Fields(string mask)
        {
            var fields = (mask ?? string.Empty).Split(',').Select(f => f.Trim()).Where(f => f.Length > 0).Distinct().ToList();
            if (fields.Count == 0)
                throw Fail("fields is required.");
            return fields;
        }

        /// <summary>A grid range's sheet and bounds (ends exclusive; a missing bound is the grid's edge); 400 outside the grid.</summary>
        (Sheet Sheet, int Row, int Column, int EndRow, int EndColumn) Cells(GridRange range)
        {
            var sheet = SheetById(range.SheetId);
            int rows = Grid.RowCount(sheet), columns = Grid.ColumnCount(sheet);
            int row = range.StartRowIndex ?? 0, endRow = range.EndRowIndex ?? rows;
            int column = range.StartColumnIndex ?? 0, endColumn = range.EndColumnIndex ?? columns;
            if (row < 0 || column < 0 || endRow < row || endColumn < column)
                throw Fail("The range's start indexes must not be negative nor past its end indexes.");
            if (endRow > rows || endColumn > columns)
                throw Fail($"Range ({A1Range.Format(sheet, row, column, endRow - 1, endColumn - 1)}) exceeds grid limits. Max rows: {rows}, max columns: {columns}");
            return (sheet, row, column, endRow, endColumn);
        }
    }
}
