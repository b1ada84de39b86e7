// Stand-in for Google's Sheets client library, working on the local data folder (GOOGLE_WORKSPACE_DATA).
using Google.Apis.Sheets.v4.Data;
using Google.Apis.Stubs;

namespace Google.Apis.Sheets.v4
{
    public partial class SpreadsheetsResource
    {
        /// <summary>The "spreadsheets.sheets" collection: CopyTo.</summary>
        public class SheetsResource
        {
            readonly SheetsService service;

            public SheetsResource(SheetsService service)
            {
                this.service = service;
            }

            public virtual CopyToRequest CopyTo(CopySheetToAnotherSpreadsheetRequest body, string spreadsheetId, int sheetId)
                => new CopyToRequest(service, body, spreadsheetId, sheetId);

            /// <summary>Copies a sheet, cells and all, to the end of the destination spreadsheet as "Copy of &lt;title&gt;" with a new sheet id.</summary>
            public class CopyToRequest : SheetsRequest<SheetProperties>
            {
                public CopyToRequest(SheetsService service, CopySheetToAnotherSpreadsheetRequest body, string spreadsheetId, int sheetId) : base(service)
                {
                    Body = body;
                    SpreadsheetId = spreadsheetId;
                    SheetId = sheetId;
                }

                public CopySheetToAnotherSpreadsheetRequest Body { get; set; }

                public virtual string SpreadsheetId { get; }

                public virtual int SheetId { get; }

                /// <summary>
                /// Unlike the library, which makes one call to the service, this works on the local
                /// files. It appends a deep copy with a new random sheet id, then reindexes and
                /// saves only the destination. A taken title gets " 2", then " 3", and so on.
                /// </summary>
                protected override SheetProperties Run()
                {
                    var sheet = SheetsStore.SheetById(SheetsStore.Load(SpreadsheetId), SheetId);
                    if (string.IsNullOrEmpty(Body?.DestinationSpreadsheetId))
                        throw SheetsStore.BadRequest("destinationSpreadsheetId is required.");
                    var destination = SheetsStore.Load(Body.DestinationSpreadsheetId);

                    var copy = StubData.Copy(sheet);
                    var title = "Copy of " + sheet.Properties.Title;
                    copy.Properties.Title = title;
                    for (int n = 2; SheetsStore.SheetByTitle(destination, copy.Properties.Title) != null; n++)
                        copy.Properties.Title = title + " " + n;
                    copy.Properties.SheetId = SheetsStore.NewSheetId(destination);
                    destination.Sheets.Add(copy);
                    SheetsStore.Reindex(destination);
                    SheetsStore.Save(destination);
                    return StubData.Copy(copy.Properties);
                }
            }
        }
    }
}
