// Stand-in for Google's Sheets client library, working on the local data folder (GOOGLE_WORKSPACE_DATA).
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Google.Apis.Sheets.v4.Data
{
    /// <summary>A spreadsheet; its JSON form is also the stored file (sheets/&lt;spreadsheetId&gt;.json).</summary>
    public class Spreadsheet
    {
        [JsonProperty("spreadsheetId")] public virtual string SpreadsheetId { get; set; }
        [JsonProperty("properties")] public virtual SpreadsheetProperties Properties { get; set; }
        [JsonProperty("sheets")] public virtual IList<Sheet> Sheets { get; set; }
    }

    public class SpreadsheetProperties
    {
        [JsonProperty("title")] public virtual string Title { get; set; }
    }

    public class Sheet
    {
        [JsonProperty("properties")] public virtual SheetProperties Properties { get; set; }
        [JsonProperty("data")] public virtual IList<GridData> Data { get; set; }
    }

    public class SheetProperties
    {
        [JsonProperty("sheetId")] public virtual int? SheetId { get; set; }
        [JsonProperty("title")] public virtual string Title { get; set; }
        [JsonProperty("index")] public virtual int? Index { get; set; }
        [JsonProperty("gridProperties")] public virtual GridProperties GridProperties { get; set; }
    }

    public class GridProperties
    {
        /// <summary>
        /// The library's GridProperties also has frozenRowCount and frozenColumnCount, which this
        /// stub lacks.
        /// </summary>
        [JsonProperty("rowCount")] public virtual int? RowCount { get; set; }
        [JsonProperty("columnCount")] public virtual int? ColumnCount { get; set; }
    }

    /// <summary>Cells of a sheet from (StartRow, StartColumn), zero-based; missing means 0.</summary>
    public class GridData
    {
        [JsonProperty("startRow")] public virtual int? StartRow { get; set; }
        [JsonProperty("startColumn")] public virtual int? StartColumn { get; set; }
        [JsonProperty("rowData")] public virtual IList<RowData> RowData { get; set; }
    }

    public class RowData
    {
        [JsonProperty("values")] public virtual IList<CellData> Values { get; set; }
    }

    public class CellData
    {
        /// <summary>
        /// Unlike the library's CellData, this one has no effectiveValue, note or hyperlink.
        /// </summary>
        [JsonProperty("userEnteredValue")] public virtual ExtendedValue UserEnteredValue { get; set; }
        [JsonProperty("formattedValue")] public virtual string FormattedValue { get; set; }
        [JsonProperty("userEnteredFormat")] public virtual CellFormat UserEnteredFormat { get; set; }
        [JsonProperty("effectiveFormat")] public virtual CellFormat EffectiveFormat { get; set; }
    }

    /// <summary>One of the values is set; FormulaValue is kept as entered, never calculated.</summary>
    public class ExtendedValue
    {
        [JsonProperty("stringValue")] public virtual string StringValue { get; set; }
        [JsonProperty("numberValue")] public virtual double? NumberValue { get; set; }
        [JsonProperty("boolValue")] public virtual bool? BoolValue { get; set; }
        /// <summary>
        /// The library's ExtendedValue also has errorValue, which this stub lacks.
        /// </summary>
        [JsonProperty("formulaValue")] public virtual string FormulaValue { get; set; }
    }

    public class CellFormat
    {
        /// <summary>
        /// The library's CellFormat also has borders, padding, verticalAlignment and wrapStrategy,
        /// which are absent here.
        /// </summary>
        [JsonProperty("numberFormat")] public virtual NumberFormat NumberFormat { get; set; }
        [JsonProperty("backgroundColor")] public virtual Color BackgroundColor { get; set; }
        [JsonProperty("horizontalAlignment")] public virtual string HorizontalAlignment { get; set; }
        [JsonProperty("textFormat")] public virtual TextFormat TextFormat { get; set; }
    }

    public class NumberFormat
    {
        [JsonProperty("type")] public virtual string Type { get; set; }
        [JsonProperty("pattern")] public virtual string Pattern { get; set; }
    }

    public class TextFormat
    {
        /// <summary>
        /// Only fontFamily is kept; the library's TextFormat also has bold, italic, fontSize and
        /// foregroundColor.
        /// </summary>
        [JsonProperty("fontFamily")] public virtual string FontFamily { get; set; }
    }

    /// <summary>Channels from 0 to 1.</summary>
    public class Color
    {
        [JsonProperty("red")] public virtual float? Red { get; set; }
        [JsonProperty("green")] public virtual float? Green { get; set; }
        [JsonProperty("blue")] public virtual float? Blue { get; set; }
        [JsonProperty("alpha")] public virtual float? Alpha { get; set; }
    }
}
