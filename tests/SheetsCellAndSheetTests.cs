/*
 * Runs each Sheets cell command and sheet command against a spreadsheet that
 * TestHost.NewSpreadsheet fills with the given rows. Outcomes are checked by reading the
 * spreadsheet back through the host's Sheets service rather than through the commands. Command
 * arguments are script expressions: sheet names, cells and text are quoted literals, while names
 * such as vSheets and vFile refer to engine variables. The last test runs eight commands against a
 * sheet name that does not exist and checks that each one fails and leaves the spreadsheet
 * unchanged.
 */
using Google.Apis.Sheets.v4.Data;
using RenlaTo.Commands.GoogleWorkspace.Sheets.Cell;
using RenlaTo.Commands.GoogleWorkspace.Sheets.Sheet;
using RenlaTo.Core.Command;
using DriveFile = Google.Apis.Drive.v3.Data.File;
using DrawingColor = System.Drawing.Color;
using static Google.Apis.Sheets.v4.SpreadsheetsResource.ValuesResource.GetRequest;

namespace RenlaTo.Commands.GoogleWorkspace.Tests
{
    /// <summary>The Sheets cell commands (Append Cell, Get Cell Color, Get Cell, Write Cell) and sheet commands.</summary>
    public class SheetsCellAndSheetTests
    {
        /// <summary>
        /// Quoted, because the commands evaluate v_SheetName as an expression.
        /// </summary>
        const string Sheet1 = "\"Sheet1\"";

        /// <summary>Column A's cells, one a row; an empty entry leaves that row's A blank (B is filled).</summary>
        static Task<TestHost> WithColumnA(string cells)
            => TestHost.NewSpreadsheet(cells.Split('|').Where(_ => cells.Length > 0)
                .Select(c => c.Length == 0 ? new object[] { null, "b" } : new object[] { c }).ToArray());

        /// <summary>
        /// Fetches the spreadsheet again from the service, so the names reflect the commands'
        /// changes; spreadsheetId selects another spreadsheet, such as a copy destination.
        /// </summary>
        static List<string> SheetNames(TestHost host, string spreadsheetId = null)
            => host.Sheets.Service.Spreadsheets.Get(spreadsheetId ?? host.Sheets.GoogleSpreadsheet.SpreadsheetId).Execute()
                .Sheets.Select(s => s.Properties.Title).ToList();

        [Theory]
        [InlineData("", 1)]
        [InlineData("a|b", 3)]
        [InlineData("a||c", 4)]
        public async Task AppendCellGoesBelowTheLastFilledCellOfColumnA(string cells, int expectedRow)
        {
            // An empty string gives no rows, since the filter drops the single empty piece Split
            // returns. "a||c" gives a row with a, a row whose A is blank and whose B is filled,
            // and a row with c.
            var host = await WithColumnA(cells);

            await host.Run(new SheetsAppendCellCommand { v_InstanceName = "vSheets", v_SheetName = Sheet1, v_TextToSet = "\"new\"" });

            // Column A comes back down to its last filled cell, with a blank A as an empty row, so
            // the count is the appended row's number. No rows gives row 1, a and b give row 3, and
            // a, blank, c give row 4.
            var columnA = host.Read("Sheet1!A:A");
            Assert.Equal(expectedRow, columnA.Count);
            Assert.Equal("new", columnA[expectedRow - 1].Single());
        }

        [Theory]
        [InlineData(1.0, 0.6, 0.2, -1.0, 255, 255, 153, 51)]
        [InlineData(0.0, 0.0, 1.0, 0.5, 128, 0, 0, 255)]
        public async Task GetCellColorScalesTheChannelsAndReadsAMissingAlphaAsOpaque(double red, double green, double blue, double alpha, int a, int r, int g, int b)
        {
            var host = await TestHost.NewSpreadsheet(new object[] { "x", "y" });
            // A negative alpha in the data means Alpha is left unset.
            var color = new Color { Red = (float)red, Green = (float)green, Blue = (float)blue, Alpha = alpha < 0 ? (float?)null : (float)alpha };
            // Paints B1 only: row indexes 0 to 1 and column indexes 1 to 2 have exclusive ends.
            var paint = new RepeatCellRequest
            {
                Range = new GridRange { SheetId = 0, StartRowIndex = 0, EndRowIndex = 1, StartColumnIndex = 1, EndColumnIndex = 2 },
                Cell = new CellData { UserEnteredFormat = new CellFormat { BackgroundColor = color } },
                Fields = "userEnteredFormat.backgroundColor"
            };
            host.Sheets.Service.Spreadsheets.BatchUpdate(new BatchUpdateSpreadsheetRequest { Requests = new List<Request> { new Request { RepeatCell = paint } } }, host.Sheets.GoogleSpreadsheet.SpreadsheetId).Execute();

            // A1 has text but no color, and D9 lies outside the data; both must read as opaque
            // white.
            await host.Run(new SheetsGetCellColorCommand { v_InstanceName = "vSheets", v_SheetName = Sheet1, v_CellLocation = "\"B1\"", v_OutputUserVariableName = "vColor" },
                           new SheetsGetCellColorCommand { v_InstanceName = "vSheets", v_SheetName = Sheet1, v_CellLocation = "\"A1\"", v_OutputUserVariableName = "vPlain" },
                           new SheetsGetCellColorCommand { v_InstanceName = "vSheets", v_SheetName = Sheet1, v_CellLocation = "\"D9\"", v_OutputUserVariableName = "vEmpty" });

            // Channels are scaled from 0–1 to 0–255 and rounded: 0.6 gives 153, 0.2 gives 51,
            // alpha 0.5 gives 127.5, read as 128, and an unset alpha gives 255. FromArgb takes
            // alpha first.
            Assert.Equal(DrawingColor.FromArgb(a, r, g, b), (DrawingColor)host["vColor"]);
            Assert.Equal(DrawingColor.FromArgb(255, 255, 255, 255), (DrawingColor)host["vPlain"]);
            Assert.Equal(DrawingColor.FromArgb(255, 255, 255, 255), (DrawingColor)host["vEmpty"]);
        }

        [Theory]
        [InlineData("A1", "Hello, World!")]
        [InlineData("B1", "-3.5")]
        [InlineData("C1", "")]
        public async Task GetCellGivesTheTextAsReturnedAndEmptyForAnEmptyCell(string cell, string expected)
        {
            // B1 holds the text -3.5 and C1 holds nothing, so the C1 case must return an empty
            // string rather than fail.
            var host = await TestHost.NewSpreadsheet(new object[] { "Hello, World!", "-3.5" });

            await host.Run(new SheetsGetCellCommand { v_InstanceName = "vSheets", v_SheetName = Sheet1, v_CellLocation = TestHost.Quote(cell), v_OutputUserVariableName = "vCell" });

            Assert.Equal(expected, host["vCell"]);
        }

        [Fact]
        public async Task WriteCellSetsOneCellParsedAsIfEntered()
        {
            var host = await TestHost.NewSpreadsheet();

            // The text is parsed as if typed by a user, so 3.5 is stored as a number, not as text.
            await host.Run(new SheetsWriteCellCommand { v_InstanceName = "vSheets", v_SheetName = Sheet1, v_CellLocation = "\"B2\"", v_TextToSet = "\"3.5\"" });

            // UNFORMATTEDVALUE returns numbers as numbers, so B2 must read back as the double 3.5.
            var request = host.Sheets.Service.Spreadsheets.Values.Get(host.Sheets.GoogleSpreadsheet.SpreadsheetId, "Sheet1!A1:C3");
            request.ValueRenderOption = ValueRenderOptionEnum.UNFORMATTEDVALUE;
            var values = request.Execute().Values;
            // Row 1 comes back as an empty list because row 2 has data, and row 2 holds an empty A
            // before B; nothing else in A1:C3 was written.
            Assert.Equal(2, values.Count);
            Assert.Empty(values[0]);
            Assert.Equal(new object[] { "", 3.5 }, values[1]);
        }

        [Fact]
        public async Task AppendSheetAddsANamedSheetAtTheEnd()
        {
            var host = await TestHost.NewSpreadsheet();

            await host.Run(new SheetsAppendSheetCommand { v_InstanceName = "vSheets", v_SheetName = "\"Extra\"" });

            // The new sheet comes after the existing one.
            Assert.Equal(new[] { "Sheet1", "Extra" }, SheetNames(host));
        }

        [Fact]
        public async Task CopySheetCopiesItsCellsToTheDriveFilesSpreadsheet()
        {
            var host = await TestHost.NewSpreadsheet(new object[] { "a", "b" });
            // A second spreadsheet, made directly through the service, is the copy's destination;
            // the command reaches it through a Drive file variable holding its id.
            var destination = host.Sheets.Service.Spreadsheets.Create(new Spreadsheet { Properties = new SpreadsheetProperties { Title = "Other" } }).Execute();
            host.Engine.AddVariable("vFile", new DriveFile { Id = destination.SpreadsheetId });

            await host.Run(new SheetsCopySheetCommand { v_InstanceName = "vSheets", v_SheetName = Sheet1, v_DriveItem = "vFile" });

            // The destination keeps its own Sheet1 and gains Copy of Sheet1 with the source's
            // cells, while the source spreadsheet still has its one sheet.
            Assert.Equal(new[] { "Sheet1", "Copy of Sheet1" }, SheetNames(host, destination.SpreadsheetId));
            var copied = host.Sheets.Service.Spreadsheets.Values.Get(destination.SpreadsheetId, "'Copy of Sheet1'!A1:B1").Execute().Values;
            Assert.Equal(new object[] { "a", "b" }, copied.Single());
            Assert.Equal(new[] { "Sheet1" }, SheetNames(host));
        }

        [Fact]
        public async Task DeleteSheetRemovesTheNamedSheet()
        {
            var host = await TestHost.NewSpreadsheet();
            // Extra is added first, so a sheet remains once Sheet1 is deleted.
            await host.Run(new SheetsAppendSheetCommand { v_InstanceName = "vSheets", v_SheetName = "\"Extra\"" });

            await host.Run(new SheetsDeleteSheetCommand { v_InstanceName = "vSheets", v_SheetName = Sheet1 });

            Assert.Equal(new[] { "Extra" }, SheetNames(host));
        }

        [Theory]
        [InlineData("A", 3)]
        [InlineData("C", 0)]
        public async Task GetLastRowIndexCountsToTheLastFilledCellAndIsZeroForAnEmptyColumn(string column, int expected)
        {
            // Column A holds a, a blank and c, so its last filled cell is row 3; column C is
            // empty.
            var host = await WithColumnA("a||c");

            await host.Run(new SheetsGetLastRowIndexCommand { v_InstanceName = "vSheets", v_SheetName = Sheet1, v_ColumnLetter = TestHost.Quote(column), v_OutputUserVariableName = "vLast" });

            Assert.Equal(expected, host["vLast"]);
        }

        [Fact]
        public async Task GetSheetNamesListsTheSheetsInOrder()
        {
            var host = await TestHost.NewSpreadsheet();
            await host.Run(new SheetsAppendSheetCommand { v_InstanceName = "vSheets", v_SheetName = "\"Extra\"" });

            await host.Run(new SheetsGetSheetNamesCommand { v_InstanceName = "vSheets", v_OutputUserVariableName = "vNames" });

            // Names come back as a List<string> in sheet order.
            Assert.Equal(new List<string> { "Sheet1", "Extra" }, host["vNames"]);
        }

        [Fact]
        public async Task RenameSheetKeepsTheSheetAndItsCells()
        {
            var host = await TestHost.NewSpreadsheet(new object[] { "kept" });

            await host.Run(new SheetsRenameSheetCommand { v_InstanceName = "vSheets", v_SheetName = Sheet1, v_NewSheetName = "\"Budget\"" });

            Assert.Equal(new[] { "Budget" }, SheetNames(host));
            // The cell is still there under the new name, so the sheet was renamed, not replaced.
            Assert.Equal("kept", host.Read("Budget!A1").Single().Single());
        }

        [Theory]
        [InlineData("Sheet1", true)]
        [InlineData("Missing", false)]
        public async Task SheetExistsTellsWhetherTheNameIsASheet(string name, bool expected)
        {
            var host = await TestHost.NewSpreadsheet();

            // A name that is not a sheet gives false rather than an exception, unlike the commands
            // in the last test.
            await host.Run(new SheetsSheetExistsCommand { v_InstanceName = "vSheets", v_SheetName = TestHost.Quote(name), v_OutputUserVariableName = "vExists" });

            Assert.Equal(expected, host["vExists"]);
        }

        [Theory]
        [InlineData(nameof(SheetsAppendCellCommand))]
        [InlineData(nameof(SheetsGetCellColorCommand))]
        [InlineData(nameof(SheetsGetCellCommand))]
        [InlineData(nameof(SheetsWriteCellCommand))]
        [InlineData(nameof(SheetsDeleteSheetCommand))]
        [InlineData(nameof(SheetsGetLastRowIndexCommand))]
        [InlineData(nameof(SheetsRenameSheetCommand))]
        [InlineData(nameof(SheetsCopySheetCommand))]
        public async Task AnUnknownSheetNameFailsWithAMessageNamingIt(string commandName)
        {
            // A single cell with a, so the check after the failure would see any write.
            var host = await TestHost.NewSpreadsheet(new object[] { "a" });
            const string name = "\"Missing\"";
            ScriptCommand command;
            switch (commandName)
            {
                case nameof(SheetsAppendCellCommand): command = new SheetsAppendCellCommand { v_InstanceName = "vSheets", v_SheetName = name, v_TextToSet = "\"x\"" }; break;
                case nameof(SheetsGetCellColorCommand): command = new SheetsGetCellColorCommand { v_InstanceName = "vSheets", v_SheetName = name, v_CellLocation = "\"A1\"", v_OutputUserVariableName = "v" }; break;
                case nameof(SheetsGetCellCommand): command = new SheetsGetCellCommand { v_InstanceName = "vSheets", v_SheetName = name, v_CellLocation = "\"A1\"", v_OutputUserVariableName = "v" }; break;
                case nameof(SheetsWriteCellCommand): command = new SheetsWriteCellCommand { v_InstanceName = "vSheets", v_SheetName = name, v_CellLocation = "\"A1\"", v_TextToSet = "\"x\"" }; break;
                case nameof(SheetsDeleteSheetCommand): command = new SheetsDeleteSheetCommand { v_InstanceName = "vSheets", v_SheetName = name }; break;
                case nameof(SheetsGetLastRowIndexCommand): command = new SheetsGetLastRowIndexCommand { v_InstanceName = "vSheets", v_SheetName = name, v_OutputUserVariableName = "v" }; break;
                case nameof(SheetsCopySheetCommand):
                    // The copy destination is this same spreadsheet, so a copy made despite the
                    // error would show up in the sheet names checked below.
                    host.Engine.AddVariable("vFile", new DriveFile { Id = host.Sheets.GoogleSpreadsheet.SpreadsheetId });
                    command = new SheetsCopySheetCommand { v_InstanceName = "vSheets", v_SheetName = name, v_DriveItem = "vFile" }; break;
                // The default branch covers SheetsRenameSheetCommand.
                default: command = new SheetsRenameSheetCommand { v_InstanceName = "vSheets", v_SheetName = name, v_NewSheetName = "\"New\"" }; break;
            }

            var ex = await Assert.ThrowsAnyAsync<Exception>(() => host.Run(command));

            // The exception message must carry the unknown name.
            Assert.Contains("Missing", ex.Message);
            // Column A still holds only a and Sheet1 is still the only sheet, so no command
            // changed anything before failing.
            Assert.Equal(new[] { "a" }, host.Read("Sheet1!A:A").Single());
            Assert.Equal(new[] { "Sheet1" }, SheetNames(host));
        }
    }
}
