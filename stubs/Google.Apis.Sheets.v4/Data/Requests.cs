// Stand-in for Google's Sheets client library, working on the local data folder (GOOGLE_WORKSPACE_DATA).
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Google.Apis.Sheets.v4.Data
{
    public class BatchUpdateSpreadsheetRequest
    {
        [JsonProperty("requests")] public virtual IList<Request> Requests { get; set; }
    }

    public class BatchUpdateSpreadsheetResponse
    {
        [JsonProperty("spreadsheetId")] public virtual string SpreadsheetId { get; set; }
        /// <summary>One reply per request, in order; empty for requests that answer nothing.</summary>
        [JsonProperty("replies")] public virtual IList<Response> Replies { get; set; }
    }

    /// <summary>One change of a batch; exactly one of the properties is set.</summary>
    public class Request
    {
        /// <summary>
        /// Only seven kinds of change are modelled in this stub; the library's Request has many
        /// more, such as updateCells, appendCells or mergeCells.
        /// </summary>
        [JsonProperty("addSheet")] public virtual AddSheetRequest AddSheet { get; set; }
        [JsonProperty("deleteSheet")] public virtual DeleteSheetRequest DeleteSheet { get; set; }
        [JsonProperty("updateSheetProperties")] public virtual UpdateSheetPropertiesRequest UpdateSheetProperties { get; set; }
        [JsonProperty("insertDimension")] public virtual InsertDimensionRequest InsertDimension { get; set; }
        [JsonProperty("deleteDimension")] public virtual DeleteDimensionRequest DeleteDimension { get; set; }
        [JsonProperty("findReplace")] public virtual FindReplaceRequest FindReplace { get; set; }
        [JsonProperty("repeatCell")] public virtual RepeatCellRequest RepeatCell { get; set; }
    }

    public class Response
    {
        /// <summary>
        /// Only addSheet and findReplace replies exist here; the library's Response also has
        /// replies such as duplicateSheet or addNamedRange.
        /// </summary>
        [JsonProperty("addSheet")] public virtual AddSheetResponse AddSheet { get; set; }
        [JsonProperty("findReplace")] public virtual FindReplaceResponse FindReplace { get; set; }
    }

    public class AddSheetRequest
    {
        [JsonProperty("properties")] public virtual SheetProperties Properties { get; set; }
    }

    public class AddSheetResponse
    {
        [JsonProperty("properties")] public virtual SheetProperties Properties { get; set; }
    }

    public class DeleteSheetRequest
    {
        [JsonProperty("sheetId")] public virtual int? SheetId { get; set; }
    }

    /// <summary>Fields: comma-separated names of the properties to change, e.g. "title".</summary>
    public class UpdateSheetPropertiesRequest
    {
        [JsonProperty("properties")] public virtual SheetProperties Properties { get; set; }
        [JsonProperty("fields")] public virtual string Fields { get; set; }
    }

    /// <summary>Rows or columns of a sheet: Dimension "ROWS" or "COLUMNS", zero-based, end exclusive.</summary>
    public class DimensionRange
    {
        [JsonProperty("sheetId")] public virtual int? SheetId { get; set; }
        [JsonProperty("dimension")] public virtual string Dimension { get; set; }
        [JsonProperty("startIndex")] public virtual int? StartIndex { get; set; }
        [JsonProperty("endIndex")] public virtual int? EndIndex { get; set; }
    }

    public class InsertDimensionRequest
    {
        /// <summary>
        /// The library's InsertDimensionRequest also has inheritFromBefore, which this stub lacks.
        /// </summary>
        [JsonProperty("range")] public virtual DimensionRange Range { get; set; }
    }

    public class DeleteDimensionRequest
    {
        [JsonProperty("range")] public virtual DimensionRange Range { get; set; }
    }

    /// <summary>Cells of a sheet, zero-based, ends exclusive; a missing bound is the sheet's edge.</summary>
    public class GridRange
    {
        [JsonProperty("sheetId")] public virtual int? SheetId { get; set; }
        [JsonProperty("startRowIndex")] public virtual int? StartRowIndex { get; set; }
        [JsonProperty("endRowIndex")] public virtual int? EndRowIndex { get; set; }
        [JsonProperty("startColumnIndex")] public virtual int? StartColumnIndex { get; set; }
        [JsonProperty("endColumnIndex")] public virtual int? EndColumnIndex { get; set; }
    }

    public class FindReplaceRequest
    {
        /// <summary>
        /// This stub's FindReplaceRequest lacks searchByRegex, includeFormulas, sheetId and
        /// allSheets, which the library's class has.
        /// </summary>
        [JsonProperty("find")] public virtual string Find { get; set; }
        [JsonProperty("replacement")] public virtual string Replacement { get; set; }
        [JsonProperty("matchCase")] public virtual bool? MatchCase { get; set; }
        [JsonProperty("matchEntireCell")] public virtual bool? MatchEntireCell { get; set; }
        [JsonProperty("range")] public virtual GridRange Range { get; set; }
    }

    public class FindReplaceResponse
    {
        /// <summary>
        /// Only two counts exist here; the library's response also reports formulasChanged,
        /// rowsChanged and sheetsChanged.
        /// </summary>
        [JsonProperty("valuesChanged")] public virtual int? ValuesChanged { get; set; }
        [JsonProperty("occurrencesChanged")] public virtual int? OccurrencesChanged { get; set; }
    }

    /// <summary>Sets the parts of Cell named by Fields (e.g. "userEnteredFormat.numberFormat") on every cell of Range.</summary>
    public class RepeatCellRequest
    {
        [JsonProperty("range")] public virtual GridRange Range { get; set; }
        [JsonProperty("cell")] public virtual CellData Cell { get; set; }
        [JsonProperty("fields")] public virtual string Fields { get; set; }
    }

    public class CopySheetToAnotherSpreadsheetRequest
    {
        [JsonProperty("destinationSpreadsheetId")] public virtual string DestinationSpreadsheetId { get; set; }
    }
}
