/*
 * Checks the Sheets column, row, range and replace commands, and the SheetsHelper methods beneath
 * them. Each command test fills a spreadsheet with NewSpreadsheet, runs a command and compares the
 * sheet as a compact string. Grid flattens the read-back cells into rows joined by '/' and cells
 * joined by ','. Table does the same for a DataTable, with its column names first, so each
 * expected value can be traced row by row. The SheetsHelper tests call ValidateRange,
 * NumberFromSheetsColumn, GetRangeToDataTable and GetDuplicateRowsIndex directly, with no
 * spreadsheet.
 */
using System.Data;
using RenlaTo.Commands.GoogleWorkspace.Library;
using RenlaTo.Commands.GoogleWorkspace.Sheets.Column;
using RenlaTo.Commands.GoogleWorkspace.Sheets.Misc;
using RenlaTo.Commands.GoogleWorkspace.Sheets.Range;
using RenlaTo.Commands.GoogleWorkspace.Sheets.Row;

namespace RenlaTo.Commands.GoogleWorkspace.Tests
{
    /// <summary>The column, row, range and replace commands and the SheetsHelper rules they rest on.</summary>
    public class SheetsRangeTests
    {
        const string Sheet = "\"Sheet1\"";

        /// <summary>
        /// Rows 4 and 6 repeat rows 2 and 3, and Oslo appears in rows 2, 4 and 5, so duplicates
        /// differ depending on whether whole rows or one column is compared.
        /// </summary>
        static readonly object[][] People =
        {
            new object[] { "Name", "City", "Age" },
            new object[] { "Ann", "Oslo", "30" },
            new object[] { "Bob", "Rome", "40" },
            new object[] { "Ann", "Oslo", "30" },
            new object[] { "Cy", "Oslo", "50" },
            new object[] { "Bob", "Rome", "40" },
        };

        /// <summary>The sheet's rows as "a,b,c/d,e", trailing empty cells left out.</summary>
        static string Grid(TestHost host) => string.Join("/", host.Read("Sheet1!A1:Z50").Select(row => string.Join(",", row)));

        /// <summary>
        /// Column names are joined by '|' and each row's values by ','; a table with no columns and
        /// no rows gives just "/".
        /// </summary>
        static string Table(DataTable table) => string.Join("|", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName)) + "/"
            + string.Join("/", table.Rows.Cast<DataRow>().Select(row => string.Join(",", row.ItemArray)));

        // The column deletions count from the range's first column.
        [Theory]
        [InlineData("\"A1:\"", "Keep First", "k,n,,n,c,n,c", "k,n,,c")]
        [InlineData("\"B1:\"", "Keep Last", "k,n,n,c,n,c", "k,n,c")]
        [InlineData("\"H1:J2\"", "Keep First", "k,n,,n,c,n,c", "k,n,,n,c,n,c")]
        public async Task DeleteDuplicateColumnsKeepsOneOfEachGroup(string range, string keep, string row, string expected)
        {
            // Both rows are identical, so a column counts as a duplicate only when both its cells
            // match. From A1 the columns are k, n, blank, n, c, n, c, and keeping the first
            // deletes D, F and G. H1:J2 lies beyond the data and changes nothing.
            var host = await TestHost.NewSpreadsheet(row.Split(','), row.Split(','));
            await host.Run(new SheetsDeleteDuplicateColumnsCommand { v_InstanceName = "vSheets", v_SheetName = Sheet, v_Range = range, v_KeepColumns = keep });
            // From B1 with Keep Last, n at B, C and E keeps E, and c at D and F keeps F, which
            // leaves k,n,c.
            Assert.Equal(expected + "/" + expected, Grid(host));
        }

        // Trailing empty columns up to a named end are deleted too; an open end checks only the columns returned.
        [Theory]
        [InlineData("\"B1:E2\"", "id,name,city,,,zip")]
        [InlineData("\"B1:G2\"", "id,name,city,zip")]
        [InlineData("\"F1:G2\"", "id,,name,,city,zip")]
        [InlineData("\"B1:\"", "id,name,city,zip")]
        public async Task DeleteEmptyColumnsDeletesTheEmptyColumnsOfTheRange(string range, string expected)
        {
            // Columns A to H are id, blank, name, blank, city, blank, blank, zip. B1:E2 deletes
            // only B and D, B1:G2 also deletes F and G, and F1:G2 deletes just F and G.
            var host = await TestHost.NewSpreadsheet(new object[] { "id", "", "name", "", "city", "", "", "zip" });
            await host.Run(new SheetsDeleteEmptyColumnsCommand { v_InstanceName = "vSheets", v_SheetName = Sheet, v_Range = range });
            Assert.Equal(expected, Grid(host));
        }

        [Fact]
        public async Task InsertColumnShiftsTheLetterRight()
        {
            var host = await TestHost.NewSpreadsheet(new object[] { "a", "b", "c" });
            // The inserted column is blank and takes B's place, so the old B moves to C.
            await host.Run(new SheetsInsertColumnCommand { v_InstanceName = "vSheets", v_SheetName = Sheet, v_ColumnLetter = "\"B\"" });
            Assert.Equal("a,,b,c", Grid(host));
        }

        [Fact]
        public async Task ReplaceTextChangesOnlyWholeCellsOfTheSameCase()
        {
            var host = await TestHost.NewSpreadsheet(new object[] { "Oslo", "oslo", "Oslo town", "Oslo" });
            // Only whole-cell, same-case matches change, so oslo and Oslo town stay as they are.
            await host.Run(new SheetsReplaceTextCommand { v_InstanceName = "vSheets", v_SheetName = Sheet, v_FindText = "\"Oslo\"", v_ReplaceWithText = "\"OSLO\"" });
            Assert.Equal("OSLO,oslo,Oslo town,OSLO", Grid(host));
        }

        [Theory]
        [InlineData("\"B1:C2\"")]
        [InlineData("\"b1:c2\"")]
        public async Task FillRangeWritesOverTheCellsOfTheRange(string range)
        {
            // Range letters are accepted in either case, and column A lies outside the range, so x
            // and y stay.
            var host = await TestHost.NewSpreadsheet(new object[] { "x", "old", "old" }, new object[] { "y", "old", "old" });
            await host.Run(new SheetsFillRangeCommand { v_InstanceName = "vSheets", v_SheetName = Sheet, v_Range = range, v_TextToSet = "\"7\"" });
            Assert.Equal("x,7,7/y,7,7", Grid(host));
        }

        // Each data type's number format (type and pattern), with the alignment and font; column letters of either case.
        [Theory]
        [InlineData("General", "TEXT", "")]
        [InlineData("Number", "NUMBER", "#,##0.00")]
        [InlineData("Currency", "CURRENCY", "$#,##0.00")]
        [InlineData("Percentage", "PERCENTAGE", "#,##0.00%")]
        [InlineData("Date", "DATE", "yyyy-mm-dd")]
        [InlineData("Time", "DATE", "h:mm")]
        [InlineData("Text", "TEXT", "@")]
        [InlineData("Custom", "TEXT", "0.0;[Red]-0.0")]
        public async Task FormatRangeSetsTheDataTypesPattern(string dataType, string type, string pattern)
        {
            var host = await TestHost.NewSpreadsheet(new object[] { "1234.5", "2" });
            // Alignment and font are set alongside every data type, so each case checks them too.
            // Number turns the thousands separator and two decimals into #,##0.00, and Time maps
            // to type DATE with the time pattern.
            await host.Run(new SheetsFormatRangeCommand
            {
                v_InstanceName = "vSheets", v_SheetName = Sheet, v_Range = "\"a1:B1\"", v_DataType = dataType, v_ThousandsSeparator = "Yes", v_DecimalNumbers = "2",
                v_DateFormat = "yyyy-mm-dd", v_TimeFormat = "h:mm", v_CustomFormat = "\"0.0;[Red]-0.0\"", v_Alignment = "Right", v_Font = "Arial"
            });
            var request = host.Sheets.Service.Spreadsheets.Get(host.Sheets.GoogleSpreadsheet.SpreadsheetId);
            // Cell formats are returned only when grid data is requested.
            request.IncludeGridData = true;
            var cells = request.Execute().Sheets[0].Data[0].RowData[0].Values;
            // A1 and B1 both fall in a1:B1 and must carry the same format.
            Assert.All(cells.Take(2), cell =>
            {
                Assert.Equal(type, cell.UserEnteredFormat.NumberFormat.Type);
                Assert.Equal(pattern, cell.UserEnteredFormat.NumberFormat.Pattern);
                Assert.Equal("Right", cell.UserEnteredFormat.HorizontalAlignment);
                Assert.Equal("Arial", cell.UserEnteredFormat.TextFormat.FontFamily);
            });
        }

        // Closed and open ranges, with and without headers; short rows filled with empty cells; an open range below the data is empty.
        [Theory]
        [InlineData("\"A1:\"", "Yes", "Name|City|Age/Ann,Oslo,30/Bob,,")]
        [InlineData("\"B2:\"", "No", "Column1|Column2/Oslo,30")]
        [InlineData("\"A2:B3\"", "No", "Column1|Column2/Ann,Oslo/Bob,")]
        [InlineData("\"B1:C2\"", "Yes", "City|Age/Oslo,30")]
        [InlineData("\"A5:\"", "No", "/")]
        public async Task GetRangeReadsADataTable(string range, string headers, string expected)
        {
            // Row 3 holds only Bob, so it is shorter than the rows above it.
            var host = await TestHost.NewSpreadsheet(People[0], People[1], new object[] { "Bob" });
            // For B2: the open end stops at row 2, since row 3 has nothing from B on, while the
            // closed A2:B3 keeps Bob with an empty second cell.
            await host.Run(new SheetsGetRangeCommand { v_InstanceName = "vSheets", v_SheetName = Sheet, v_Range = range, v_AddHeaders = headers, v_OutputUserVariableName = "vTable" });
            Assert.Equal(expected, Table((DataTable)host["vTable"]));
        }

        // A List<string> on an empty sheet starts on row 1; a DataRow goes after the last row.
        [Fact]
        public async Task AppendRowAddsAListThenADataRowBelowTheLastRow()
        {
            var host = await TestHost.NewSpreadsheet();
            var table = new DataTable();
            table.Columns.Add("a");
            table.Columns.Add("b");
            host.Engine.AddVariable("vList", new List<string> { "Name", "City" });
            // Rows.Add returns the DataRow it added, so vRow is a single row of the table, not the
            // table.
            host.Engine.AddVariable("vRow", table.Rows.Add("Ann", 30));
            // After the list fills row 1, the DataRow's values go on row 2.
            await host.Run(new SheetsAppendRowCommand { v_InstanceName = "vSheets", v_SheetName = Sheet, v_RowToSet = "vList" },
                new SheetsAppendRowCommand { v_InstanceName = "vSheets", v_SheetName = Sheet, v_RowToSet = "vRow" });
            Assert.Equal("Name,City/Ann,30", Grid(host));
        }

        // The range may be open or start below row 1 or right of column A; the column letter is the sheet's.
        [Theory]
        [InlineData("\"A2:\"", "", "Keep First", "Name,City,Age/Ann,Oslo,30/Bob,Rome,40/Cy,Oslo,50")]
        [InlineData("\"A:C\"", "", "Keep Last", "Name,City,Age/Ann,Oslo,30/Cy,Oslo,50/Bob,Rome,40")]
        [InlineData("\"A2:C5\"", "\"B\"", "Keep Last", "Name,City,Age/Bob,Rome,40/Cy,Oslo,50/Bob,Rome,40")]
        [InlineData("\"B2:C\"", "\"C\"", "Keep First", "Name,City,Age/Ann,Oslo,30/Bob,Rome,40/Cy,Oslo,50")]
        [InlineData("\"A4\"", "", "Keep First", "Name,City,Age/Ann,Oslo,30/Bob,Rome,40/Ann,Oslo,30/Cy,Oslo,50/Bob,Rome,40")]
        public async Task DeleteDuplicateRowsKeepsOneOfEachGroup(string range, string column, string keep, string expected)
        {
            // Rows 2 to 6 are Ann, Bob, Ann, Cy, Bob, so whole-row duplicates are rows 4 and 6.
            // A2:C5 with column B keeps the last Oslo, row 5, and deletes rows 2 and 4. The single
            // cell A4 has no other row to compare.
            var host = await TestHost.NewSpreadsheet(People);
            await host.Run(new SheetsDeleteDuplicateRowsCommand { v_InstanceName = "vSheets", v_SheetName = Sheet, v_Range = range, v_ColumnLetter = column, v_KeepRows = keep });
            Assert.Equal(expected, Grid(host));
        }

        // Trailing empty rows up to a named end are deleted too; an open end checks only the rows returned.
        [Theory]
        [InlineData("\"A3:C6\"", "Name/Ann/Bob/Cy//Dan")]
        [InlineData("\"A3:C7\"", "Name/Ann/Bob/Cy/Dan")]
        [InlineData("\"A7:C7\"", "Name/Ann//Bob//Cy/Dan")]
        [InlineData("\"A3:\"", "Name/Ann/Bob/Cy/Dan")]
        public async Task DeleteEmptyRowsDeletesTheEmptyRowsOfTheRange(string range, string expected)
        {
            // Rows 3, 5 and 7 are empty between Name, Ann, Bob, Cy and Dan. A7:C7 deletes only row
            // 7, A3:C6 leaves row 7, and the open A3: reaches Dan in row 8, so all three empty
            // rows go.
            var host = await TestHost.NewSpreadsheet(new object[] { "Name" }, new object[] { "Ann" }, new object[0], new object[] { "Bob" }, new object[0], new object[] { "Cy" }, new object[0], new object[] { "Dan" });
            await host.Run(new SheetsDeleteEmptyRowsCommand { v_InstanceName = "vSheets", v_SheetName = Sheet, v_Range = range });
            Assert.Equal(expected, Grid(host));
        }

        // A list is deleted from the bottom up, so each number names the row it had before.
        [Fact]
        public async Task DeleteRowDeletesAListThenOneRow()
        {
            var host = await TestHost.NewSpreadsheet(People);
            host.Engine.AddVariable("vRows", new List<int> { 2, 5 });
            // With rows 2 and 5 listed, Ann and Cy are removed.
            await host.Run(new SheetsDeleteRowCommand { v_InstanceName = "vSheets", v_SheetName = Sheet, v_RowNumber = "vRows" });
            Assert.Equal("Name,City,Age/Bob,Rome,40/Ann,Oslo,30/Bob,Rome,40", Grid(host));
            // A plain number is accepted as well as a list variable, and here row 1 is the header.
            await host.Run(new SheetsDeleteRowCommand { v_InstanceName = "vSheets", v_SheetName = Sheet, v_RowNumber = "1" });
            Assert.Equal("Bob,Rome,40/Ann,Oslo,30/Bob,Rome,40", Grid(host));
        }

        [Fact]
        public async Task InsertRowMakesTheNumberABlankRow()
        {
            var host = await TestHost.NewSpreadsheet(People[0], People[1]);
            // Row 2 becomes blank and Ann moves down to row 3.
            await host.Run(new SheetsInsertRowCommand { v_InstanceName = "vSheets", v_SheetName = Sheet, v_RowNumber = "2" });
            Assert.Equal("Name,City,Age//Ann,Oslo,30", Grid(host));
        }

        /// <summary>
        /// Spaces are trimmed, a range with no end at all ends at ZZZ, a missing start row becomes
        /// 1, and a bare column becomes its first cell; each result is prefixed with the sheet name
        /// and '!'.
        /// </summary>
        [Theory]
        [InlineData("A1:", "Sheet1!A1:ZZZ")]
        [InlineData(" B3: ", "Sheet1!B3:ZZZ")]
        [InlineData("A:H", "Sheet1!A1:H")]
        [InlineData("B2:D4", "Sheet1!B2:D4")]
        [InlineData("C", "Sheet1!C1")]
        public void ValidateRangeQualifiesAndOpensTheRange(string range, string expected)
            => Assert.Equal(expected, SheetsHelper.ValidateRange("Sheet1", range));

        // A mistake the commands check for: a range the sheet can't read names itself, before any request.
        [Fact]
        public async Task GetRangeRejectsAMalformedRange()
        {
            var host = await TestHost.NewSpreadsheet(People[0]);
            // A range with two colons fails with an ArgumentException whose message repeats the
            // range.
            var ex = await Assert.ThrowsAsync<ArgumentException>(() => host.Run(new SheetsGetRangeCommand { v_InstanceName = "vSheets", v_SheetName = Sheet, v_Range = "\"A1:B2:C3\"", v_AddHeaders = "No", v_OutputUserVariableName = "vTable" }));
            Assert.Contains("A1:B2:C3", ex.Message);
        }

        /// <summary>
        /// Letters are read as base-26 digits worth 1 to 26, with case ignored: AA is 1 × 26 + 1 =
        /// 27, and ZZZ is 26 × 676 + 26 × 26 + 26 = 18278.
        /// </summary>
        [Theory]
        [InlineData("A", 1)]
        [InlineData("z", 26)]
        [InlineData("AA", 27)]
        [InlineData("ZZZ", 18278)]
        public void NumberFromSheetsColumnCountsFromOne(string column, int number)
            => Assert.Equal(number, SheetsHelper.NumberFromSheetsColumn(column));

        // Sheet rows 3-8 hold a,b,a,c,b,a in column B (the table's second column); indexes come from the bottom up.
        [Theory]
        [InlineData("", "Keep First", 1, "7,4")]
        [InlineData("", "Keep Last", 1, "4,2")]
        [InlineData("B", "Keep First", 1, "7,6,4")]
        [InlineData("C", "Keep Last", 2, "4,3,2")]
        public void GetDuplicateRowsIndexComparesAColumnOrWholeRows(string column, string keep, int startColumn, string expected)
        {
            // Column A starts as x, x, x, y, y, y and the next line turns the last into x; column
            // B holds a, b, a, c, b, a. Whole rows therefore repeat only as x,a, at sheet rows 3,
            // 5 and 8.
            var rows = new[] { "a", "b", "a", "c", "b", "a" }.Select((b, i) => new List<object> { i < 3 ? "x" : "y", b }).ToList();
            rows[5][0] = "x";
            // "No" keeps the first row as data, so all six rows are compared.
            var table = SheetsHelper.GetRangeToDataTable(rows, "No");
            // Results are zero-based sheet rows: keeping the first of whole rows deletes rows 8
            // and 5, giving 7 and 4. With startColumn 2, the letter C is the table's second
            // column, so the b values are compared again, and keeping the last deletes rows 5, 4
            // and 3, giving 4, 3 and 2.
            Assert.Equal(expected, string.Join(",", SheetsHelper.GetDuplicateRowsIndex(table, column, keep, 3, 8, startColumn)));
        }
    }
}
