// Stand-in for Google's Sheets client library, working on the local data folder (GOOGLE_WORKSPACE_DATA).
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Apis.Sheets.v4.Data;

namespace Google.Apis.Sheets.v4
{
    public partial class SpreadsheetsResource
    {
        /// <summary>The "spreadsheets.values" collection: Get, Update and Append on A1 ranges.</summary>
        public class ValuesResource
        {
            readonly SheetsService service;

            public ValuesResource(SheetsService service)
            {
                this.service = service;
            }

            public virtual GetRequest Get(string spreadsheetId, string range) => new GetRequest(service, spreadsheetId, range);

            public virtual UpdateRequest Update(ValueRange body, string spreadsheetId, string range) => new UpdateRequest(service, body, spreadsheetId, range);

            public virtual AppendRequest Append(ValueRange body, string spreadsheetId, string range) => new AppendRequest(service, body, spreadsheetId, range);

            /// <summary>
            /// The values of a range, by rows or by columns, leaving out trailing empty cells and lines (Values is null
            /// when the range holds none). The answer's Range is the requested range, sheet-qualified, with an open or
            /// whole part bounded by the sheet's grid ("Sheet1" gives "Sheet1!A1:Z1000").
            /// </summary>
            public class GetRequest : SheetsRequest<ValueRange>
            {
                public GetRequest(SheetsService service, string spreadsheetId, string range) : base(service)
                {
                    SpreadsheetId = spreadsheetId;
                    Range = range;
                }

                public virtual string SpreadsheetId { get; }

                public virtual string Range { get; }

                public virtual MajorDimensionEnum? MajorDimension { get; set; }

                public virtual ValueRenderOptionEnum? ValueRenderOption { get; set; }

                /// <summary>Accepted; values are kept as entered, so there are no dates to render.</summary>
                public virtual DateTimeRenderOptionEnum? DateTimeRenderOption { get; set; }

                public enum MajorDimensionEnum { DIMENSIONUNSPECIFIED, ROWS, COLUMNS }

                public enum ValueRenderOptionEnum { FORMATTEDVALUE, UNFORMATTEDVALUE, FORMULA }

                public enum DateTimeRenderOptionEnum { SERIALNUMBER, FORMATTEDSTRING }

                protected override ValueRange Run()
                {
                    var spreadsheet = SheetsStore.Load(SpreadsheetId);
                    var range = A1Range.Parse(spreadsheet, Range);
                    var sheet = range.Sheet;
                    var (filledRows, filledColumns) = Grid.Extent(sheet);
                    var (row, column, endRow, endColumn) = range.WithinGrid();

                    bool byColumns = MajorDimension == MajorDimensionEnum.COLUMNS;
                    var render = ValueRenderOption ?? ValueRenderOptionEnum.FORMATTEDVALUE;
                    int lastRow = Math.Min(endRow, filledRows - 1), lastColumn = Math.Min(endColumn, filledColumns - 1);
                    var lines = new List<IList<object>>();
                    for (int outer = byColumns ? column : row; outer <= (byColumns ? lastColumn : lastRow); outer++)
                    {
                        var cells = new List<CellData>();
                        for (int inner = byColumns ? row : column; inner <= (byColumns ? lastRow : lastColumn); inner++)
                            cells.Add(byColumns ? Grid.Get(sheet, inner, outer) : Grid.Get(sheet, outer, inner));
                        int length = cells.FindLastIndex(Grid.HasValue) + 1;
                        // Any render option other than FORMATTEDVALUE goes through
                        // Grid.Unformatted, so FORMULA and UNFORMATTEDVALUE give the same values
                        // here. The Sheets API returns a cell's formula for FORMULA and its
                        // calculated value for UNFORMATTEDVALUE.
                        lines.Add(cells.Take(length).Select(cell => render == ValueRenderOptionEnum.FORMATTEDVALUE ? Grid.Text(cell) : Grid.Unformatted(cell)).ToList());
                    }
                    while (lines.Count > 0 && lines[lines.Count - 1].Count == 0)
                        lines.RemoveAt(lines.Count - 1);

                    return new ValueRange
                    {
                        Range = A1Range.Format(sheet, row, column, endRow, endColumn),
                        MajorDimension = byColumns ? "COLUMNS" : "ROWS",
                        Values = lines.Count == 0 ? null : lines
                    };
                }
            }

            /// <summary>Writes the body's values from the range's top-left cell; they must fit in the range unless it is one cell.</summary>
            public class UpdateRequest : SheetsRequest<UpdateValuesResponse>
            {
                public UpdateRequest(SheetsService service, ValueRange body, string spreadsheetId, string range) : base(service)
                {
                    Body = body;
                    SpreadsheetId = spreadsheetId;
                    Range = range;
                }

                public ValueRange Body { get; set; }

                public virtual string SpreadsheetId { get; }

                public virtual string Range { get; }

                /// <summary>
                /// The library's UpdateRequest also takes IncludeValuesInResponse and the response
                /// render options. This stub has none of them, and Write never fills UpdatedData in
                /// the response.
                /// </summary>
                public virtual ValueInputOptionEnum? ValueInputOption { get; set; }

                public enum ValueInputOptionEnum { INPUTVALUEOPTIONUNSPECIFIED, RAW, USERENTERED }

                protected override UpdateValuesResponse Run()
                {
                    bool userEntered = UserEntered(ValueInputOption == null ? (bool?)null : ValueInputOption == ValueInputOptionEnum.USERENTERED);
                    var spreadsheet = SheetsStore.Load(SpreadsheetId);
                    var range = A1Range.Parse(spreadsheet, Range);
                    var rows = Rows(Body);
                    if (!range.SingleCell)
                    {
                        int height = rows.Count, width = rows.Select(r => r.Count).DefaultIfEmpty(0).Max();
                        if (height > 0 && (long)range.Row + height - 1 > range.EndRow)
                            throw SheetsStore.BadRequest($"Requested writing within range [{Range}], but tried writing to row [{range.Row + height}]");
                        if (width > 0 && (long)range.Column + width - 1 > range.EndColumn)
                            throw SheetsStore.BadRequest($"Requested writing within range [{Range}], but tried writing to column [{A1Range.ColumnName(range.Column + width - 1)}]");
                    }
                    var answer = Write(range.Sheet, range.Row, range.Column, rows, userEntered);
                    SheetsStore.Save(spreadsheet);
                    answer.SpreadsheetId = SpreadsheetId;
                    return answer;
                }
            }

            /// <summary>
            /// Finds the table of filled rows from the range's first row down (in the range's columns) and writes the
            /// body's values on the row after it, from the range's first column. INSERTROWS first inserts that many
            /// rows there, shifting the cells below down; OVERWRITE (the default) writes over them.
            /// </summary>
            public class AppendRequest : SheetsRequest<AppendValuesResponse>
            {
                public AppendRequest(SheetsService service, ValueRange body, string spreadsheetId, string range) : base(service)
                {
                    Body = body;
                    SpreadsheetId = spreadsheetId;
                    Range = range;
                }

                public ValueRange Body { get; set; }

                public virtual string SpreadsheetId { get; }

                public virtual string Range { get; }

                public virtual ValueInputOptionEnum? ValueInputOption { get; set; }

                /// <summary>
                /// As with UpdateRequest, the library's IncludeValuesInResponse and response render
                /// options are absent here, so the Updates returned never carry UpdatedData.
                /// </summary>
                public virtual InsertDataOptionEnum? InsertDataOption { get; set; }

                public enum ValueInputOptionEnum { INPUTVALUEOPTIONUNSPECIFIED, RAW, USERENTERED }

                public enum InsertDataOptionEnum { OVERWRITE, INSERTROWS }

                protected override AppendValuesResponse Run()
                {
                    bool userEntered = UserEntered(ValueInputOption == null ? (bool?)null : ValueInputOption == ValueInputOptionEnum.USERENTERED);
                    var spreadsheet = SheetsStore.Load(SpreadsheetId);
                    var range = A1Range.Parse(spreadsheet, Range);
                    var sheet = range.Sheet;
                    var rows = Rows(Body);

                    int next = range.Row, tableEndColumn = range.Column;
                    for (; ; next++)
                    {
                        int filled = -1;
                        for (int c = range.Column; c <= Math.Min(range.EndColumn, Grid.ColumnCount(sheet) - 1); c++)
                            if (Grid.HasValue(Grid.Get(sheet, next, c)))
                                filled = c;
                        if (filled < 0) break;
                        tableEndColumn = Math.Max(tableEndColumn, filled);
                    }

                    if (InsertDataOption == InsertDataOptionEnum.INSERTROWS && rows.Count > 0)
                        Grid.InsertRows(sheet, next, rows.Count);
                    var updates = Write(sheet, next, range.Column, rows, userEntered);
                    SheetsStore.Save(spreadsheet);
                    updates.SpreadsheetId = SpreadsheetId;
                    return new AppendValuesResponse
                    {
                        SpreadsheetId = SpreadsheetId,
                        TableRange = next > range.Row ? A1Range.Format(sheet, range.Row, range.Column, next - 1, tableEndColumn) : null,
                        Updates = updates
                    };
                }
            }

            static bool UserEntered(bool? userEntered)
                => userEntered ?? throw SheetsStore.BadRequest("'valueInputOption' is required but not specified");

            /// <summary>The body's values as rows (turned around when its MajorDimension is "COLUMNS").</summary>
            static List<IList<object>> Rows(ValueRange body)
            {
                var lines = (body?.Values ?? new List<IList<object>>()).Select(line => line ?? new List<object>()).ToList();
                if (body?.MajorDimension != "COLUMNS")
                    return lines;
                int height = lines.Select(line => line.Count).DefaultIfEmpty(0).Max();
                return Enumerable.Range(0, height)
                    .Select(r => (IList<object>)lines.Select(line => r < line.Count ? line[r] : null).ToList())
                    .ToList();
            }

            static UpdateValuesResponse Write(Sheet sheet, int row, int column, List<IList<object>> rows, bool userEntered)
            {
                int cellsWritten = 0, width = 0;
                for (int r = 0; r < rows.Count; r++)
                {
                    for (int c = 0; c < rows[r].Count; c++)
                    {
                        if (rows[r][c] == null) continue;
                        Grid.SetValue(Grid.At(sheet, row + r, column + c), rows[r][c], userEntered);
                        cellsWritten++;
                    }
                    width = Math.Max(width, rows[r].Count);
                }
                return new UpdateValuesResponse
                {
                    UpdatedRange = A1Range.Format(sheet, row, column, row + Math.Max(rows.Count, 1) - 1, column + Math.Max(width, 1) - 1),
                    UpdatedRows = rows.Count(r => r.Any(value => value != null)),
                    UpdatedColumns = Enumerable.Range(0, width).Count(c => rows.Any(r => c < r.Count && r[c] != null)),
                    UpdatedCells = cellsWritten
                };
            }
        }
    }
}
