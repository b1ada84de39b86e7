// Stand-in for Google's Sheets client library, working on the local data folder (GOOGLE_WORKSPACE_DATA).
using System.Collections.Generic;
using Google.Apis.Services;

namespace Google.Apis.Sheets.v4
{
    /// <summary>The Sheets service: spreadsheets are JSON files in the "sheets" data folder.</summary>
    public class SheetsService : BaseClientService
    {
        public SheetsService() : this(new Initializer()) { }

        public SheetsService(Initializer initializer) : base(initializer)
        {
            Spreadsheets = new SpreadsheetsResource(this);
        }

        public override string Name => "sheets";
        public override string BaseUri => "https://sheets.googleapis.com/";
        public override string BasePath => "";
        public override IList<string> Features => new string[0];

        public virtual SpreadsheetsResource Spreadsheets { get; }
    }
}
