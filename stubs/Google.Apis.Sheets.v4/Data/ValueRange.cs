// Stand-in for Google's Sheets client library, working on the local data folder (GOOGLE_WORKSPACE_DATA).
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Google.Apis.Sheets.v4.Data
{
    /// <summary>Values of an A1 range; MajorDimension "ROWS" (the default) or "COLUMNS".</summary>
    public class ValueRange
    {
        [JsonProperty("range")] public virtual string Range { get; set; }
        [JsonProperty("majorDimension")] public virtual string MajorDimension { get; set; }
        [JsonProperty("values")] public virtual IList<IList<object>> Values { get; set; }
    }

    public class UpdateValuesResponse
    {
        [JsonProperty("spreadsheetId")] public virtual string SpreadsheetId { get; set; }
        [JsonProperty("updatedRange")] public virtual string UpdatedRange { get; set; }
        [JsonProperty("updatedRows")] public virtual int? UpdatedRows { get; set; }
        [JsonProperty("updatedColumns")] public virtual int? UpdatedColumns { get; set; }
        [JsonProperty("updatedCells")] public virtual int? UpdatedCells { get; set; }
    }

    public class AppendValuesResponse
    {
        [JsonProperty("spreadsheetId")] public virtual string SpreadsheetId { get; set; }
        /// <summary>The table the values were appended after; null when there was none.</summary>
        [JsonProperty("tableRange")] public virtual string TableRange { get; set; }
        [JsonProperty("updates")] public virtual UpdateValuesResponse Updates { get; set; }
    }
}
