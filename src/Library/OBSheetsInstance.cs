/*
 * Pairs a Sheets service with a spreadsheet; commands read the SpreadsheetId from it and refetch
 * the spreadsheet before acting.
 */
using Google.Apis.Sheets.v4;
using Google.Apis.Sheets.v4.Data;

namespace RenlaTo.Commands.GoogleWorkspace.Library
{
    public class OBSheetsInstance
    {
        public SheetsService Service { get; set; }
        public Spreadsheet GoogleSpreadsheet { get; set; }

        public OBSheetsInstance(SheetsService service, Spreadsheet googleSpreadsheet)
        {
            Service = service;
            GoogleSpreadsheet = googleSpreadsheet;
        }

    }
}
