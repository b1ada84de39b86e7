// Stand-in for Google's Sheets client library, working on the local data folder (GOOGLE_WORKSPACE_DATA).
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Apis.Sheets.v4.Data;
using Google.Apis.Stubs;
using Google.Apis.Util;

namespace Google.Apis.Sheets.v4
{
    /// <summary>The "spreadsheets" collection: Create, Get and BatchUpdate, with Values and Sheets below it.</summary>
    public partial class SpreadsheetsResource
    {
        readonly SheetsService service;

        public SpreadsheetsResource(SheetsService service)
        {
            this.service = service;
            Values = new ValuesResource(service);
            Sheets = new SheetsResource(service);
        }

        public virtual ValuesResource Values { get; }

        public virtual SheetsResource Sheets { get; }

        public virtual CreateRequest Create(Spreadsheet body) => new CreateRequest(service, body);

        public virtual GetRequest Get(string spreadsheetId) => new GetRequest(service, spreadsheetId);

        public virtual BatchUpdateRequest BatchUpdate(BatchUpdateSpreadsheetRequest body, string spreadsheetId) => new BatchUpdateRequest(service, body, spreadsheetId);

        /// <summary>A new spreadsheet with the body's title and one empty sheet "Sheet1" (sheet id 0).</summary>
        public class CreateRequest : SheetsRequest<Spreadsheet>
        {
            public CreateRequest(SheetsService service, Spreadsheet body) : base(service)
            {
                Body = body;
            }

            public Spreadsheet Body { get; set; }

            protected override Spreadsheet Run()
            {
                var spreadsheet = new Spreadsheet
                {
                    SpreadsheetId = StubData.NewId(),
                    Properties = new SpreadsheetProperties { Title = Body?.Properties?.Title ?? "Untitled spreadsheet" },
                    Sheets = new List<Sheet> { SheetsStore.NewSheet(new SheetProperties { SheetId = 0, Title = "Sheet1", Index = 0 }) }
                };
                SheetsStore.Save(spreadsheet);
                return SheetsStore.Load(spreadsheet.SpreadsheetId).WithoutGridData();
            }
        }

        /// <summary>
        /// The spreadsheet with its sheets' properties; with Ranges only the sheets they name. With IncludeGridData
        /// each sheet also has one block of cells per range (its cells from A1 to the last filled or formatted one
        /// when no range, or a whole sheet, is given), every cell with its EffectiveFormat; rows and columns past the
        /// last filled or formatted one are left out, so a block of only such cells has no RowData.
        /// </summary>
        public class GetRequest : SheetsRequest<Spreadsheet>
        {
            public GetRequest(SheetsService service, string spreadsheetId) : base(service)
            {
                SpreadsheetId = spreadsheetId;
            }

            public virtual string SpreadsheetId { get; }

            public virtual Repeatable<string> Ranges { get; set; }

            public virtual bool? IncludeGridData { get; set; }

            protected override Spreadsheet Run()
            {
                var spreadsheet = SheetsStore.Load(SpreadsheetId);
                bool gridData = IncludeGridData == true;
                var ranges = (Ranges ?? Enumerable.Empty<string>()).Select(text => Bounds(A1Range.Parse(spreadsheet, text))).ToList();
                var answer = spreadsheet.WithoutGridData();
                answer.Sheets.Clear();
                foreach (var sheet in spreadsheet.Sheets)
                {
                    var blocks = ranges.Count == 0 ? new[] { Filled(sheet) } : ranges.Where(b => b.Sheet == sheet).ToArray();
                    if (blocks.Length == 0) continue;
                    answer.Sheets.Add(new Sheet
                    {
                        Properties = sheet.Properties,
                        Data = gridData ? blocks.Select(b => Block(b.Sheet, b.Row, b.Column, b.EndRow, b.EndColumn)).ToList() : null
                    });
                }
                return answer;
            }

            static (Sheet Sheet, int Row, int Column, int EndRow, int EndColumn) Filled(Sheet sheet)
            {
                var (rows, columns) = Grid.Extent(sheet, withFormats: true);
                return (sheet, 0, 0, rows - 1, columns - 1);
            }

            static (Sheet Sheet, int Row, int Column, int EndRow, int EndColumn) Bounds(A1Range range)
            {
                if (range.WholeSheet) return Filled(range.Sheet);
                var (row, column, endRow, endColumn) = range.WithinGrid();
                var (rows, columns) = Grid.Extent(range.Sheet, withFormats: true);
                return (range.Sheet, row, column, Math.Min(endRow, rows - 1), Math.Min(endColumn, columns - 1));
            }

            static GridData Block(Sheet sheet, int row, int column, int endRow, int endColumn)
            {
                var rows = new List<RowData>();
                for (int r = row; r <= endRow && column <= endColumn; r++)
                {
                    var cells = new List<CellData>();
                    for (int c = column; c <= endColumn; c++)
                    {
                        var cell = StubData.Copy(Grid.Get(sheet, r, c)) ?? new CellData();
                        cell.FormattedValue = Grid.HasValue(cell) ? Grid.Text(cell) : null;
                        cell.EffectiveFormat = cell.EffectiveFormat ?? Grid.Effective(cell.UserEnteredFormat);
                        cell.EffectiveFormat.BackgroundColor = cell.EffectiveFormat.BackgroundColor ?? Grid.Effective(null).BackgroundColor;
                        cells.Add(cell);
                    }
                    rows.Add(new RowData { Values = cells });
                }
                return new GridData { StartRow = row, StartColumn = column, RowData = rows.Count == 0 ? null : rows };
            }
        }

        /// <summary>Applies the requests in order, all or none: the spreadsheet is saved only when every one succeeds.</summary>
        public class BatchUpdateRequest : SheetsRequest<BatchUpdateSpreadsheetResponse>
        {
            public BatchUpdateRequest(SheetsService service, BatchUpdateSpreadsheetRequest body, string spreadsheetId) : base(service)
            {
                Body = body;
                SpreadsheetId = spreadsheetId;
            }

            public BatchUpdateSpreadsheetRequest Body { get; set; }

            public virtual string SpreadsheetId { get; }

            protected override BatchUpdateSpreadsheetResponse Run()
            {
                var spreadsheet = SheetsStore.Load(SpreadsheetId);
                var requests = Body?.Requests ?? new List<Request>();
                if (requests.Count == 0)
                    throw SheetsStore.BadRequest("Must specify at least one request.");
                var batch = new SpreadsheetBatch(spreadsheet);
                var replies = requests.Select((request, i) => batch.Apply(request, i)).ToList();
                SheetsStore.Save(spreadsheet);
                return new BatchUpdateSpreadsheetResponse { SpreadsheetId = SpreadsheetId, Replies = replies };
            }
        }
    }
}
