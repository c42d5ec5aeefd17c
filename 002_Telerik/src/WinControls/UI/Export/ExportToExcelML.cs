/*
 * Writes a RadGridView to an Excel XML spreadsheet file, streaming rows straight to disk instead
 * of building the whole document in memory. RunExport moves the call onto the grid's thread if
 * needed. RunExportCall then saves and suspends grid state, walks the rows with
 * ExportGridTraverser and turns each into a RowElement through CreateRowElement, starting a new
 * worksheet whenever the per-sheet row limit is reached. Each worksheet is written with its
 * closing tags cut off, so rows can be appended inside its open table. Cell styles are collected
 * and deduplicated in the WorkBookElement while rows are written, so FinishXmlFile runs last: it
 * shifts the whole file forward to prepend the XML header and the Styles section, then appends the
 * closing tags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Telerik.WinControls.UI.Export.ExcelML;
using System.IO;
using System.Globalization;
using Telerik.WinControls.Data;
using Telerik.WinControls.UI;
using System.Drawing;
using Telerik.WinControls.Export;
using Telerik.WinControls.Analytics;
using System.Windows.Forms;
using Telerik.WinControls.UI.Export;

namespace Telerik.WinControls.UI.Export
{
    public partial class ExportToExcelML : IExportGridTo
    {
        /// <summary>
        /// Buffer size for the file streams, and the chunk size FileTranspose copies in.
        /// </summary>
        private const int DefaultBufferSize = 32768;
        /// <summary>
        /// Closing tags that FileWriteElement cuts off a rendered worksheet so its table stays open
        /// for streamed rows; RunExportCall writes them back before it starts the next sheet.
        /// </summary>
        private const string TableFooter = "</Table></Worksheet>";

        /// <summary>
        /// Suffix for the next new style id. It is incremented only when a style is actually added
        /// to the workbook, so ids stay unique and the number of a discarded duplicate is reused.
        /// </summary>
        private int styleIDNum = 0;

        /// <summary>
        /// Upper bounds for row heights and column widths; larger values are clamped to these, not
        /// rejected.
        /// </summary>
        private readonly int maxRowHeight = 490;
        private readonly int maxColumnWidth = 1333;

        private PagingExportOption pagingExportOption;
        private string sheetName = "";
        private SummariesOption summariesExportOption;
        private HiddenOption hiddenColumnOption = HiddenOption.ExportAsHidden;
        private HiddenOption hiddenRowOption = HiddenOption.ExportAsHidden;        
        private string fileExtension = "xls";
        /// <summary>
        /// Rows written to one worksheet before RunExportCall closes it and opens another; set
        /// through SheetMaxRows.
        /// </summary>
        private int sheetMaxRowsNumber = 65536;
        private ChildViewExportMode childViewExportMode;
        private bool exportVisualSettings = false;
        private RadGridView radGridView;
        private bool exportHierarchy = false;
        /// <summary>
        /// True only while an export invoked from another thread runs; it makes the row loop call
        /// Application.DoEvents before each row.
        /// </summary>
        private bool applicationDoEvents = false;
        /// <summary>
        /// Used by GetBytes for all output and named in the XML declaration; UTF-8 unless the
        /// Encoding property changes it.
        /// </summary>
        private Encoding encoding;
        /// <summary>
        /// Element providers of the grid's TableElement, assigned in RunExportCall before any row
        /// is built; CreateRowElement uses them to create and release temporary visual elements for
        /// reading styles.
        /// </summary>
        private RowElementProvider rowProvider;
        private CellElementProvider cellProvider;

        #region [Properties]

        /// <summary>
        /// Gets or sets a value indicating whether to export child rows. If true, 
        /// the exported table will consist of all master rows and their child views.
        /// </summary>
        public bool ExportHierarchy
        {
            // Also makes CreateRowElement pad rows with indent cells, AddWorkSheet define columns
            // differently and IsVisibleRow check ancestor rows.
            set { this.exportHierarchy = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to export visual settings such as
        /// fonts, colors, text alignment, row heights and column widths.
        /// </summary>
        [DefaultValue(false)]
        public bool ExportVisualSettings
        {
            set
            {
                // When true, CreateRowElement builds temporary visual elements for every row to
                // read fonts, colors, alignment and row height.
                this.exportVisualSettings = value;
            }
        }


        /// <summary>
        /// Gets or sets the sheet name if only one sheet is desired
        /// </summary>
        public string SheetName
        {
            // A null or empty name becomes "Sheet" at export time; later sheets get their number
            // appended, such as Sheet2.
            set { this.sheetName = value; }
        }

        [DefaultValue(ExcelMaxRows.Rows65536)]
        public ExcelMaxRows SheetMaxRows
        {
            set
            {
                // 65,536 matches the row limit of legacy .xls sheets and 1,048,576 that of newer
                // Excel sheets; any other value leaves the previous limit in place.
                switch (value)
                {
                    case ExcelMaxRows.Rows65536:
                        this.sheetMaxRowsNumber = 65536;
                        break;
                    case ExcelMaxRows.Rows1048576:
                        this.sheetMaxRowsNumber = 1048576;
                        break;
                }
            }
        }

        /// <summary>
        /// Gets or sets the summary exporting option.
        /// </summary>
        public SummariesOption SummariesExportOption
        { 
            set { this.summariesExportOption = value; }
        }

        /// <summary>
        /// Gets or sets wether the grid's hidden columns should be exported.
        /// </summary>
        public HiddenOption HiddenColumnOption
        {
            // ExportAsHidden writes a hidden column with ss:Hidden set; DoNotExport leaves its
            // cells out.
            set { this.hiddenColumnOption = value; }
        }

        /// <summary>
        /// Gets or sets wether the grid's hidden rows should be exported.
        /// </summary>
        public HiddenOption HiddenRowOption
        {
            // ExportAsHidden writes a hidden row with ss:Hidden set; DoNotExport skips it. In
            // hierarchy mode a row also counts as hidden when any ancestor row is.
            set { this.hiddenRowOption = value; }
        }

        /// <summary>
        /// Gets or sets the page exporting option.
        /// </summary>
        public PagingExportOption PagingExportOption
        {
            // ExportAllPages makes RunExportCall turn paging off for the export so every row is
            // traversed, then restore it.
            set { this.pagingExportOption = value; }
        }

        /// <summary>
        /// Gets or sets which child view of a hierarchy row is exported.
        /// </summary>
        public ChildViewExportMode ChildViewExportMode
        {
            get { return this.childViewExportMode; }
            // Read in RunExportCall for each hierarchy row with child views: ExportFromFirst
            // activates the first view, ExportCustom lets ChildViewExporting choose one, and other
            // modes keep the active view.
            set { this.childViewExportMode = value; }
        }

        public RadGridView RadGridViewToExport
        {
            set { this.radGridView = value; }
        }

        public string FileExtension
        {
            // Replaces the extension of the file name passed to RunExport; a leading dot is
            // optional, so "xls" and ".xls" give the same name.
            set { this.fileExtension = value; }
        }

        public Encoding Encoding
        {
            get { return this.encoding; }
            set { this.encoding = value; }
        }

        #endregion
        #region [Constructor]

        public ExportToExcelML(RadGridView radGridView)
        {
            this.radGridView = radGridView;
            this.encoding = Encoding.UTF8;
        }

        #endregion

        #region [Event Handlers]

        /// <summary>
        /// Raised for each hierarchy row with child views when ChildViewExportMode is ExportCustom;
        /// the handler's ActiveViewIndex chooses the view that becomes active.
        /// </summary>
        public event ChildViewExportingEventHandler ChildViewExporting;

        protected virtual void OnChildViewExporting(ChildViewExportingEventArgs e)
        {
            if (this.ChildViewExporting != null)
            {
                this.ChildViewExporting(this, e);
            }
        }

        /// <summary>
        /// Raised once per exported cell, and once for a group row's merged cell, before its style
        /// is deduplicated, so changes a handler makes to the cell or style are written.
        /// </summary>
        public event ExcelCellFormattingEventHandler ExcelCellFormatting;

        protected virtual void OnExcelCellFormatting(ExcelCellFormattingEventArgs e)
        {
            if (this.ExcelCellFormatting != null)
            {
                this.ExcelCellFormatting(this, e);
            }
        }
        
        public event ExcelRowFormattingEventHandler ExcelRowFormatting;

        /// <summary>
        /// This overload raises ExcelRowFormatting, not ExcelCellFormatting; CreateRowElement calls
        /// it once for each row that has cells, before any cell is added.
        /// </summary>
        protected virtual void OnExcelCellFormatting(ExcelRowFormattingEventArgs e)
        {
            if (this.ExcelRowFormatting != null)
            {
                this.ExcelRowFormatting(this, e);
            }
        }

        /// <summary>
        /// Raised by AddWorkSheet after the table's columns are defined and before the worksheet is
        /// rendered, so rows a handler adds, for example through AddCustomExcelRow, are written
        /// above that sheet's grid rows.
        /// </summary>
        public event ExcelTableCreatedEventHandler ExcelTableCreated;

        protected virtual void OnExcelTableCreated(ExcelTableCreatedEventArgs e)
        {
            if (this.ExcelTableCreated != null)
            {
                this.ExcelTableCreated(this, e);
            }
        }

        #endregion
        #region [File operations]

        /// <summary>
        /// Overwrites bytes at a given offset, extending the file when the bytes reach past its
        /// end; used to write the inserted header at offset 0 and the closing tags at the end.
        /// </summary>
        private void FileWriteBytes(string fileName, byte[] bytes, long position)
        {
            using (FileStream fs = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None, DefaultBufferSize, false))
            {
                using (BinaryWriter fsw = new BinaryWriter(fs))
                {
                    fsw.BaseStream.Seek(position, SeekOrigin.Begin);
                    fsw.Write(bytes);
                    fsw.Close();
                }
            }
        }
        

        /// <summary>
        /// Moves length bytes from sourcePos to destPos in one file; destPos must be greater,
        /// otherwise ArgumentOutOfRangeException is thrown. Because the regions overlap, copying
        /// runs backwards from the end in bfrSz chunks, so no byte is overwritten before it is
        /// read. For example, length 70000 with chunks of 32768 copies offsets 37232 to 70000, then
        /// 4464 to 37232, then the 4464-byte remainder at 0.
        /// </summary>
        private void FileTranspose(string fileName, long sourcePos, long destPos, long length, int bfrSz)
        {
            long delta = destPos - sourcePos;
            if (delta < 1)
            {
                throw new ArgumentOutOfRangeException();
            }

            long srcPtr = sourcePos + length;
            long destPtr = destPos + length;
            long fullSz = length / bfrSz;
            byte[] buffer = new byte[bfrSz];
            int restBfrSz = (int)length % bfrSz;

            // Separate read and write streams on the same file; each stream's share mode admits
            // the other.
            using (FileStream fsWrite = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read))
            {
                using (FileStream fsRead = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (StreamReader Sr = new StreamReader(fsRead))
                    {
                        using (BinaryWriter Sw = new BinaryWriter(fsWrite))
                        {
                            Sr.BaseStream.Seek(srcPtr, SeekOrigin.Begin);
                            Sw.BaseStream.Seek(destPtr, SeekOrigin.Begin);
  
                            for (long i = 0; i < fullSz; i++)
                            {
                                srcPtr -= bfrSz;
                                destPtr -= bfrSz;
                                // The StreamReader is used only for its BaseStream; its buffered
                                // data is discarded before every seek.
                                Sr.DiscardBufferedData();
                                Sr.BaseStream.Seek(srcPtr, SeekOrigin.Begin);
                                Sr.BaseStream.Read(buffer, 0, bfrSz);
                                Sw.BaseStream.Seek(destPtr, SeekOrigin.Begin);
                                Sw.BaseStream.Write(buffer, 0, bfrSz);
                            }

                            // The remainder, smaller than one chunk, lies at the start of the
                            // region and is copied last.
                            if (restBfrSz > 0)
                            {
                                bfrSz = restBfrSz;
                                srcPtr -= bfrSz;
                                destPtr -= bfrSz;
                                Sr.DiscardBufferedData();
                                Sr.BaseStream.Seek(srcPtr, SeekOrigin.Begin);
                                Sr.BaseStream.Read(buffer, 0, bfrSz);
                                Sw.BaseStream.Seek(destPtr, SeekOrigin.Begin);
                                Sw.BaseStream.Write(buffer, 0, bfrSz);
                            }

                            Sw.Close();
                            Sr.Close();
                            buffer = null;
                            GC.Collect();
                        }
                    }
                }
            }
        }

        private void FileSetLength(string fileName, long length)
        {
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None, DefaultBufferSize, false))
            {
                fs.SetLength(length);
            }
        }

        /// <summary>
        /// Prepends a string to an existing file. It grows the file by the string's encoded length,
        /// shifts every existing byte forward by that much and writes the string into the freed
        /// space. For a 1000-byte file and a 200-byte string, the file becomes 1200 bytes, bytes 0
        /// to 999 move to 200 to 1199, and the string fills 0 to 199. The whole file is rewritten
        /// each time.
        /// </summary>
        private void FileInsertString(string fileName, string stringToInsert)
        {
            long fileLength = new FileInfo(fileName).Length;
            byte[] stringToInsertBytes = this.GetBytes(stringToInsert);
            FileSetLength(fileName, fileLength + stringToInsertBytes.Length);
            FileTranspose(fileName, 0, stringToInsertBytes.Length, fileLength, DefaultBufferSize);
            FileWriteBytes(fileName, stringToInsertBytes, 0);
        }

        #endregion

        #region [Writing operations]

        /// <summary>
        /// Completes the streamed file once all rows are written and the export stream is closed.
        /// The header and Styles must come before the worksheets, but the styles are only known
        /// after every row is built, so they are inserted at the front afterwards. The appended
        /// tags close the last sheet's open table and the workbook.
        /// </summary>
        private void FinishXmlFile(string fileName, WorkBookElement workbook)
        {
            StringBuilder styleString = new StringBuilder();
            // The declaration names the Encoding property's encoding, which GetBytes writes.
            styleString.AppendLine("<?xml version=\"1.0\" encoding=\"" + this.encoding.WebName + "\"?>");
            styleString.AppendLine("<?mso-application progid=\"Excel.Sheet\"?>");
            styleString.AppendLine("<Workbook " +
                "xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\" " +
                "xmlns:o=\"urn:schemas-microsoft-com:office:office\" " +
                "xmlns:x=\"urn:schemas-microsoft-com:office:excel\" " +
                "xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\">");
            
            styleString.Append("<Styles>");
            foreach (SingleStyleElement styleElement in workbook.Styles)
            {
                styleElement.Render(styleString);
            }

            styleString.Append("</Styles>");
            FileInsertString(fileName, styleString.ToString());

            byte[] footerBytes = GetBytes("</Table></Worksheet></Workbook>");
            long fileLength = new FileInfo(fileName).Length;
            FileWriteBytes(fileName, footerBytes, fileLength);
        }
        
        #endregion

        #region [Style methods]

        /// <summary>
        /// Returns the id of an existing workbook style that Equals the candidate, or adds the
        /// candidate and returns its own id, so identical cell formats share one style. The search
        /// is linear over all styles and runs once for every cell.
        /// </summary>
        private string AddStyleElement(WorkBookElement workbook, SingleStyleElement excelStyleElement)
        {           
            string styleValue = string.Empty;
            foreach (SingleStyleElement style in workbook.Styles)
            {
                if (excelStyleElement.Equals(style))
                {
                    styleValue = style.Id;
                    break;
                }
            }

            if (styleValue == string.Empty)
            {
                workbook.Styles.Add(excelStyleElement);
                styleValue = excelStyleElement.Id;
                // Only added styles advance the counter, so the next candidate gets a fresh id.
                this.styleIDNum++;
            }
           
            return styleValue;
        }
        
        #endregion

        #region [Cell methods]

        /// <summary>
        /// Sets the cell's data type only when its value fits the requested type; otherwise the
        /// cell keeps the DataType it already has.
        /// </summary>
        private void SetDataTypeForCellElement(CellElement cellElement, DataType dataType)
        {
            switch (dataType)
            {
                case DataType.Number:
                    decimal number;
                    // The value's string form is parsed with the current culture, since no format
                    // provider is passed.
                    if (decimal.TryParse(Convert.ToString(cellElement.Data.DataItem), out number))
                    {
                        cellElement.Data.DataType = dataType;
                    }
                    break;
                case DataType.DateTime:
                    DateTime dateTime = DateTime.MinValue;
                    // DateTime values are used directly; anything else is parsed from its
                    // invariant-culture string.
                    bool isDateTime = cellElement.Data.DataItem is DateTime;
                    if (isDateTime)
                    {
                        dateTime = (DateTime)cellElement.Data.DataItem;
                    }

                    if (isDateTime ||
                        DateTime.TryParse(Convert.ToString(
                        cellElement.Data.DataItem, CultureInfo.InvariantCulture), out dateTime))
                    {
                        // Dates before 1900 are written as invariant-culture text, because Excel's
                        // default date system starts in 1900.
                        if (dateTime.Year < 1900)
                        {
                            cellElement.Data.DataType = DataType.String;
                            cellElement.Data.DataItem = Convert.ToString(
                                cellElement.Data.DataItem, CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            cellElement.Data.DataType = dataType;
                        }
                    }
                    break;
                case DataType.Boolean:
                    bool b;
                    // A bool converts to "True" or "False" and qualifies; other values qualify
                    // only if bool.TryParse accepts their text.
                    if (bool.TryParse(
                        Convert.ToString(cellElement.Data.DataItem), out b))
                    {
                        cellElement.Data.DataType = dataType;
                    }
                    break;
                case DataType.Empty:
                    // Only DBNull values become Empty; null and other values keep their current
                    // type.
                    if (cellElement.Data.DataItem != null && cellElement.Data.DataItem.GetType().FullName == "System.DBNull")
                    {
                        cellElement.Data.DataType = dataType;
                    }
                    break;
                // String and any other type are set without a check.
                default:
                    cellElement.Data.DataType = dataType;
                    break;
            }
        }

        /// <summary>
        /// Maps a column's Excel display format to the data type its cell should get: Text to
        /// String, numeric formats to Number, date and time formats to DateTime. General and any
        /// unlisted format leave the cell unchanged.
        /// </summary>
        private void SetDataTypeForCellElement(CellElement cellElement,
                                                           DisplayFormatType displayFormatType)
        {            
            switch (displayFormatType)
            {
                case DisplayFormatType.General:                
                    break;
                case DisplayFormatType.Text:
                    SetDataTypeForCellElement(cellElement, DataType.String);
                    break;
                case DisplayFormatType.Number:
                case DisplayFormatType.Percentage:
                case DisplayFormatType.Scientific:
                case DisplayFormatType.Currency:
                case DisplayFormatType.Accounting:
                    SetDataTypeForCellElement(cellElement, DataType.Number);
                    break;
                case DisplayFormatType.Date:
                case DisplayFormatType.Time:
                case DisplayFormatType.DateTime:
                case DisplayFormatType.ShortDatePattern:
                case DisplayFormatType.LongDatePattern:
                case DisplayFormatType.LongTimePattern:
                case DisplayFormatType.ShortTimePattern:
                case DisplayFormatType.YearMonthPattern:
                case DisplayFormatType.GeneralDate:
                    SetDataTypeForCellElement(cellElement, DataType.DateTime);
                    break;
            }
        }

        private void ApplyTextAlignment(SingleStyleElement styleElement, ContentAlignment contentAlignment)
        {
            styleElement.AlignmentElement.HorizontalAlignment = Utils.ConvertContentAligmentH(contentAlignment);
            styleElement.AlignmentElement.VerticalAlignment = Utils.ConvertContentAligmentV(contentAlignment);
        }

        /// <summary>
        /// Builds a style from a grid visual element's alignment, font, fore color and back color,
        /// with a solid fill. Its id uses the current counter, which AddStyleElement advances only
        /// if the style is kept.
        /// </summary>
        private SingleStyleElement CreateStyleElement(LightVisualElement gridVisualElement)
        {
            string styleId = string.Format("CellStyle{0}", this.styleIDNum);
            SingleStyleElement styleElement = new SingleStyleElement(styleId);

            ApplyTextAlignment(styleElement, gridVisualElement.TextAlignment);

            styleElement.FontStyle.Color = gridVisualElement.ForeColor;
            styleElement.FontStyle.Size = gridVisualElement.Font.Size;
            styleElement.FontStyle.Bold = gridVisualElement.Font.Bold;
            styleElement.FontStyle.Italic = gridVisualElement.Font.Italic;
            styleElement.FontStyle.Underline = gridVisualElement.Font.Underline;
            styleElement.FontStyle.FontName = gridVisualElement.Font.Name;

            styleElement.InteriorStyle.Color = Utils.GetBackColor(gridVisualElement);
            styleElement.InteriorStyle.Pattern = InteriorPatternType.Solid;

            return styleElement;
        }

        #endregion

        #region [Row methods]

        /// <summary>
        /// Builds one Excel row for a grid row and registers its cell styles in the workbook. A
        /// group row becomes one cell holding the group header text, merged across all exported
        /// columns; other rows get one cell per exported column. With visual settings on, temporary
        /// visual elements are created from the grid's providers to read styles and released
        /// afterwards.
        /// </summary>
        private RowElement CreateRowElement(WorkBookElement workbook, GridViewRowInfo gridViewRowInfo)
        {
            RowElement excelRowElement = new RowElement();

            if (this.exportHierarchy)
            {
                // Each indent level adds one empty leading cell, so child rows appear shifted
                // right of their parents.
                int indentNum = Utils.GetRowExportIndent(gridViewRowInfo);

                for (int i = 0; i < indentNum; i++)
                {
                    CellElement indentCell = new CellElement();
                    indentCell.Data.DataItem = string.Empty;
                    excelRowElement.Cells.Add(indentCell);
                }
            }

            if (this.exportVisualSettings)
            {
                int height = (int)Utils.GetRowHeight(radGridView, rowProvider, cellProvider, gridViewRowInfo);
                this.SetExcelRowElementHeight(excelRowElement, height);
            }

            // Hidden rows only reach this method when the hidden row option is not DoNotExport;
            // RunExportCall skips the others.
            if (!this.IsVisibleRow(gridViewRowInfo) && this.hiddenRowOption == HiddenOption.ExportAsHidden)
            {
                excelRowElement.Attributes.Add("ss:Hidden", "1");
            }

            // A row without cells keeps its indent cells, height and hidden attribute, but no
            // formatting event is raised for it.
            if (gridViewRowInfo.Cells.Count == 0)
            {
                return excelRowElement;
            }            

            ExcelRowFormattingEventArgs eventArgsRow =
                new ExcelRowFormattingEventArgs(gridViewRowInfo, excelRowElement);

            this.OnExcelCellFormatting(eventArgsRow);

            // If nobody subscribed don't need this extra work
            int rowIndex = 0;
            // Without ExcelCellFormatting subscribers, every cell event argument carries row index
            // 0.
            if (this.ExcelCellFormatting != null)
            {
                rowIndex = gridViewRowInfo.Index;
            }

            #region GridViewGroupRowInfo
            if (gridViewRowInfo is GridViewGroupRowInfo)
            {
                // A real group header element is created and attached to the table element so its
                // content cell provides the header text and style; it is released at the end of
                // this branch.
                GridGroupHeaderRowElement groupHeaderElement = (GridGroupHeaderRowElement)rowProvider.CreateElement(gridViewRowInfo, null);
                groupHeaderElement.InitializeRowView(radGridView.TableElement);
                radGridView.TableElement.Children.Add(groupHeaderElement);
                groupHeaderElement.Initialize(gridViewRowInfo);
                groupHeaderElement.UpdateInfo();

                CellElement groupCell = new CellElement();
                // Spans all exported columns: with 4 exported columns MergeAcross is 3, so the
                // cell covers itself and three more.
                groupCell.MergeAcross = GetVisibleColumnCount() - 1;
                groupCell.Data.DataItem = groupHeaderElement.ContentCell.Text;

                SingleStyleElement groupStyleElement;

                if (this.exportVisualSettings)
                {
                    groupStyleElement = CreateStyleElement(groupHeaderElement.ContentCell);
                }
                else
                {
                    groupStyleElement = new SingleStyleElement(string.Format("CellStyle{0}", this.styleIDNum));
                }

                // Reported as column 0, with the row's first grid cell.
                ExcelCellFormattingEventArgs groupCellEventArgs =
                    new ExcelCellFormattingEventArgs(rowIndex, 0, gridViewRowInfo.GetType(),
                                                     gridViewRowInfo.Cells[0], groupCell, groupStyleElement);

                this.OnExcelCellFormatting(groupCellEventArgs);

                string groupStyleValue = this.AddStyleElement(workbook, groupStyleElement);
                groupCell.StyleValue = groupStyleValue;
                groupCell.Attributes.Add("ss:StyleID", groupStyleValue);
                excelRowElement.Cells.Add(groupCell);
                Utils.ReleaseRowElement(radGridView, rowProvider, groupHeaderElement);
            }
            #endregion
            else
            {
                List<GridCellElement> visualCells = new List<GridCellElement>();
                GridRowElement gridRowElement = null;
                if (this.exportVisualSettings)
                {
                    // Create a row element to render from (so the visual settings can be asked from it)
                    gridRowElement = (GridRowElement)rowProvider.GetElement(gridViewRowInfo, null);
                    gridRowElement.InitializeRowView(radGridView.TableElement);
                    radGridView.TableElement.Children.Add(gridRowElement);
                    gridRowElement.Initialize(gridViewRowInfo);
                    gridRowElement.SuspendLayout();
                    // One visual cell per column, in column order, so visualCells[i] matches
                    // Cells[i] in the loop below.
                    for (int c = 0; c < gridRowElement.RowInfo.Cells.Count; c++)
                    {
                        GridCellElement cellElement = (GridCellElement)cellProvider.GetElement(gridRowElement.RowInfo.ViewTemplate.Columns[c], gridRowElement);
                        cellElement.Initialize(gridRowElement.RowInfo.ViewTemplate.Columns[c], gridRowElement);
                        
                        // I need the element for the styles, so they must be intialized first
                        gridRowElement.Children.Add(cellElement);
                        visualCells.Add(cellElement);
                    }
                }

                // region 'For' loop
                for (int i = 0; i < gridViewRowInfo.Cells.Count; i++)
                {
                    // Cells left out: hidden columns under DoNotExport and grouped columns when
                    // the template hides grouped columns. Their temporary visual cell is still
                    // released.
                    if ((!gridViewRowInfo.Cells[i].ColumnInfo.IsVisible && this.hiddenColumnOption == HiddenOption.DoNotExport) ||
                        (gridViewRowInfo.Cells[i].ColumnInfo.IsGrouped && !gridViewRowInfo.ViewTemplate.ShowGroupedColumns))
                    {
                        if (exportVisualSettings)
                        {
                            Utils.ReleaseCellElement(cellProvider, gridRowElement, visualCells[i]);
                        }

                        continue;
                    }

                    CellElement excelCellElement =
                        this.CreateCellElement(gridViewRowInfo.Cells[i]);

                    SingleStyleElement styleElement;

                    if (this.exportVisualSettings)
                    {
                        styleElement = CreateStyleElement(visualCells[i]);
                        // Released right after its style is read, since nothing else is needed
                        // from it.
                        Utils.ReleaseCellElement(cellProvider, gridRowElement, visualCells[i]);
                    }
                    else
                    {
                        styleElement = new SingleStyleElement(
                            string.Format("CellStyle{0}", this.styleIDNum));
                    }

                    // Only data rows take the column's Excel number format and have their value's
                    // data type matched to it; other row types get neither.
                    if (gridViewRowInfo is GridViewDataRowInfo)
                    {
                        styleElement.NumberFormat.FormatType =
                            gridViewRowInfo.ViewTemplate.Columns[i].ExcelExportType;

                        styleElement.NumberFormat.FormatString =
                            gridViewRowInfo.ViewTemplate.Columns[i].ExcelExportFormatString;

                        this.SetDataTypeForCellElement(excelCellElement,
                                                       styleElement.NumberFormat.FormatType);
                    }

                    ExcelCellFormattingEventArgs eventArgsCell = new ExcelCellFormattingEventArgs(rowIndex,
                                                                                                  i, gridViewRowInfo.GetType(),
                                                                                                  gridViewRowInfo.Cells[i],
                                                                                                  excelCellElement, styleElement);

                    // Raised before AddStyleElement, so a handler's style changes take part in
                    // deduplication.
                    this.OnExcelCellFormatting(eventArgsCell);

                    string styleValue = this.AddStyleElement(workbook, styleElement);
                    excelCellElement.StyleValue = styleValue;
                    excelCellElement.Attributes.Add("ss:StyleID", styleValue);
                    excelRowElement.Cells.Add(excelCellElement);
                }
                // End 'For' loop
                if (this.exportVisualSettings)
                {
                    Utils.ReleaseRowElement(radGridView, rowProvider, gridRowElement);
                }
            }
            return excelRowElement;
        }

        #endregion
        #region [Column methods]

        /// <summary>
        /// Writes a row height only when it is positive. Heights above maxRowHeight are clamped,
        /// then scaled by 0.83 and truncated: a 25-pixel row becomes 20 (from 20.75), and a
        /// 600-pixel row is clamped to 490 and becomes 406.
        /// </summary>
        private void SetExcelRowElementHeight(RowElement excelRowElement, int height)
        {
            const double heightCorrection = 0.83;

            if (height > 0)
            {
                if (height > this.maxRowHeight)
                {
                    height = this.maxRowHeight;
                }

                height = (int)(height * heightCorrection);
                // Removed first so a repeated call replaces the height instead of adding it twice.
                excelRowElement.Attributes.Remove("ss:Height");
                excelRowElement.Attributes.Add(
                    "ss:Height", height.ToString());
            }
        }

        /// <summary>
        /// Works like the row height without scaling: a positive width above 1333 becomes 1333, and
        /// zero or negative widths leave no attribute.
        /// </summary>
        private void SetExcelColumnElementWidth(ColumnElement excelColumnElement, int width)
        {
            if (width > 0)
            {
                if (width > this.maxColumnWidth)
                {
                    width = this.maxColumnWidth;
                }

                excelColumnElement.Attributes.Remove("ss:Width");
                excelColumnElement.Attributes.Add(
                    "ss:Width", width.ToString());
            }
        }

        /// <summary>
        /// Creates a worksheet with its table and column definitions, adds it to the workbook and
        /// raises ExcelTableCreated. currentSheet counts sheets across calls, and from the second
        /// sheet on its value is appended to the name, giving Sheet, Sheet2, Sheet3 for the default
        /// name. The suffix is added after the event, so handlers see the name without it.
        /// </summary>
        private WorksheetElement AddWorkSheet(WorkBookElement workbook, string sheetName, ref int currentSheet)
        {
            WorksheetElement worksheetElement = new WorksheetElement(sheetName);
            TableElement excelTable = new TableElement(workbook);
            worksheetElement.Table = excelTable;
            workbook.Worksheets.Add(worksheetElement);

            if (!this.exportHierarchy)
            {
                this.AddColumnElements(this.radGridView, excelTable);
            }
            else
            {
                // In hierarchy mode each column not excluded by grouping gets a column element,
                // including hidden columns under DoNotExport.
                for (int i = 0; i < this.radGridView.ColumnCount; i++)
                {
                    if (!this.radGridView.Columns[i].IsGrouped || this.radGridView.ShowGroupedColumns)
                    {
                        ColumnElement columnElement = new ColumnElement();
                        SetExcelColumnElementWidth(columnElement, this.radGridView.Columns[i].Width);
                        if (!this.radGridView.Columns[i].IsVisible && this.hiddenColumnOption == HiddenOption.ExportAsHidden)
                        {
                            columnElement.Attributes.Add("ss:Hidden", "1");
                        }
                        excelTable.Columns.Add(columnElement);
                    }
                }
            }

            ExcelTableCreatedEventArgs eventArgs =
                new ExcelTableCreatedEventArgs(excelTable, workbook.Worksheets.IndexOf(worksheetElement));

            this.OnExcelTableCreated(eventArgs);

            currentSheet += 1;
            if (currentSheet > 1)
            {
                worksheetElement.Name += currentSheet;
            }
            return worksheetElement;
        }

        /// <summary>
        /// Adds a column definition for each column that is not excluded by grouping and is either
        /// visible or allowed by the hidden column option; GetVisibleColumnCount counts under the
        /// same conditions.
        /// </summary>
        private void AddColumnElements(RadGridView grid, TableElement excelTable)
        {
            for (int i = 0; i < grid.ColumnCount; i++)
            {
                if (!grid.Columns[i].IsGrouped || grid.ShowGroupedColumns)
                {
                    if (grid.Columns[i].IsVisible || this.hiddenColumnOption != HiddenOption.DoNotExport)
                    {
                        ColumnElement columnElement =
                        this.CreateColumnElement(grid.Columns[i]);
                        excelTable.Columns.Add(columnElement);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the width and, under ExportAsHidden, marks a hidden column with ss:Hidden.
        /// </summary>
        private ColumnElement CreateColumnElement(GridViewColumn gridColumn)
        {
            ColumnElement columnElement = new ColumnElement();
            this.SetExcelColumnElementWidth(columnElement, gridColumn.Width);
            if (!gridColumn.IsVisible && this.hiddenColumnOption == HiddenOption.ExportAsHidden)
            {
                columnElement.Attributes.Add("ss:Hidden", "1");
            }
            return columnElement;
        }

        #endregion
        #region [File Write Element]

        private void FileWriteElement(FileStream fileStream, ElementBase excelElement)
        {
            this.FileWriteElement(fileStream, excelElement, 0);
        }

        /// <summary>
        /// Renders an element to text, drops its last cutLastSymbols characters, then encodes and
        /// writes the rest at the stream's current position. RunExportCall cuts the length of
        /// TableFooter from each worksheet, which leaves its table open for the rows that follow.
        /// </summary>
        private void FileWriteElement(FileStream fileStream, ElementBase excelElement, int cutLastSymbols)
        {
            StringBuilder elementStringBuilder = new StringBuilder();
            excelElement.Render(elementStringBuilder);
            string elementString = elementStringBuilder.ToString(0,
                elementStringBuilder.Length - cutLastSymbols);
            byte[] elementBytes = this.GetBytes(elementString);
            fileStream.Write(elementBytes, 0, elementBytes.Length);
        }

        /// <summary>
        /// Only the encoded characters are returned, with no byte order mark.
        /// </summary>
        private byte[] GetBytes(string s)
        {
            return this.encoding.GetBytes(s);
        }       

        #endregion
        #region [Exporting]
        private delegate void RunExportCallback(string fileName);

        /// <summary>
        /// When called from a thread other than the grid's, the export runs synchronously on the
        /// grid's thread through Invoke, with message pumping between rows enabled for that run.
        /// </summary>
        public void RunExport(string fileName)
        {
            if (this.radGridView.InvokeRequired)
            {
                this.applicationDoEvents = true;
                this.radGridView.Invoke(new RunExportCallback(this.RunExportCall), new object[] { fileName });
            }
            else
            {
                this.RunExportCall(fileName);
            }
        }

        /// <summary>
        /// Performs the export on the grid's thread. Validation and selection events are suspended,
        /// and the current row, scroll positions and paging are saved; the finally block restores
        /// them even when the export fails.
        /// </summary>
        private void RunExportCall(string fileName)
        {
            EventDispatcher eventDispatcher = this.radGridView.MasterTemplate.EventDispatcher;
            eventDispatcher.SuspendEvent(EventDispatcher.CellValidating);
            eventDispatcher.SuspendEvent(EventDispatcher.CellValidated);
            eventDispatcher.SuspendEvent(EventDispatcher.RowValidating);
            eventDispatcher.SuspendEvent(EventDispatcher.RowValidated);
            eventDispatcher.SuspendEvent(EventDispatcher.SelectionChanging);
            eventDispatcher.SuspendEvent(EventDispatcher.SelectionChanged);

            GridViewRowInfo currentRow = radGridView.CurrentRow;
            int vScrollBarValue = radGridView.TableElement.VScrollBar.Value;
            int hScrollBarValue = radGridView.TableElement.HScrollBar.Value;
            
            bool enablePaging = this.radGridView.EnablePaging;
            int pageIndex = radGridView.MasterTemplate.PageIndex;

            this.radGridView.CurrentRow = null;
            this.radGridView.TableElement.SuspendLayout();

            // With ExportAllPages paging is turned off so the traverser reaches the rows of every
            // page; the finally block turns it back on and returns to the saved page.
            if (this.radGridView.EnablePaging &&
                this.pagingExportOption == PagingExportOption.ExportAllPages)
            {
                this.radGridView.EnablePaging = false;
            }

            try
            {
                // Replaces the extension in the same directory: with fileExtension "xls",
                // "report.xlsx" becomes "report.xls".
                fileName = Path.Combine(Path.GetDirectoryName(fileName),
                    Path.GetFileNameWithoutExtension(fileName) + "." + this.fileExtension.TrimStart('.'));

                // The default name is stored in the field, so it stays for later exports.
                if (this.sheetName == null || this.sheetName == string.Empty)
                {
                    this.sheetName = "Sheet";
                }

                WorkBookElement excelWorkbook = new WorkBookElement();
                WorksheetElement worksheetElement;

                // Create truncates any existing file. The stream must be closed before
                // FinishXmlFile, which reopens the file without sharing.
                using (FileStream fileStream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite, DefaultBufferSize, false))
                {
                    int currentSheet = 0;
                    int rowsExportedPerSheet = 0;
                    worksheetElement = this.AddWorkSheet(excelWorkbook, this.sheetName, ref currentSheet);

                    // Writes the first sheet's opening with its table left open; rows are then
                    // appended inside it.
                    this.FileWriteElement(fileStream, worksheetElement, TableFooter.Length);

                    this.rowProvider = this.radGridView.TableElement.RowElementProvider;
                    this.cellProvider = this.radGridView.TableElement.CellElementProvider;

                    ExportGridTraverser gridTraverser = new ExportGridTraverser(radGridView.MasterView);
                    gridTraverser.ProcessHierarchy = exportHierarchy;

                    while (gridTraverser.MoveNext())
                    {
                        if (this.applicationDoEvents)
                        {
                            Application.DoEvents();
                        }

                        GridViewRowInfo row = gridTraverser.Current;

                        #region Adjust Row Template

                        GridViewHierarchyRowInfo parent = row as GridViewHierarchyRowInfo;
                        if(parent != null && parent.Views.Count > 0)
                        {
                            switch(this.ChildViewExportMode)
                            {
                                case ChildViewExportMode.ExportFromFirst:
                                    parent.ActiveView = parent.Views[0]; 
                                    break;
                                case ChildViewExportMode.ExportCustom:
                                    ChildViewExportingEventArgs eargs = new ChildViewExportingEventArgs(parent.Views.IndexOf(parent.ActiveView), parent);
                                    this.OnChildViewExporting(eargs);
                                    // The handler receives the active view's current index and may
                                    // change ActiveViewIndex to choose another view.
                                    parent.ActiveView = parent.Views[eargs.ActiveViewIndex];
                                    break;
                            }                           
                        }

                        #endregion

                        // Because && binds tighter than ||, the summary option test applies only
                        // to summary rows; the other listed row types always pass.
                        if (row is GridViewTableHeaderRowInfo ||
                            row is GridViewDataRowInfo ||
                            row is GridViewHierarchyRowInfo ||
                            row is GridViewGroupRowInfo ||
                            row is GridViewSummaryRowInfo && this.summariesExportOption != SummariesOption.DoNotExport)
                        {                            
                            if (row is GridViewSummaryRowInfo)
                            {
                                SystemRowPosition position = ((GridViewSummaryRowInfo)row).RowPosition;
                                // ExportBottomOnly skips summary rows not at the bottom and
                                // ExportTopOnly those not at the top; other options keep all
                                // positions.
                                if ((this.summariesExportOption == SummariesOption.ExportBottomOnly &&
                                    position != SystemRowPosition.Bottom) ||
                                    (this.summariesExportOption == SummariesOption.ExportTopOnly &&
                                    position != SystemRowPosition.Top))
                                {
                                    continue;
                                }
                            }

                            // Checked before writing, so the row after the limit opens a new
                            // sheet: with 65536, rows 1 to 65536 fill the first sheet and row
                            // 65537 starts Sheet2. The new sheet gets no copy of the header row,
                            // and only rows actually written are counted.
                            if (rowsExportedPerSheet >= this.sheetMaxRowsNumber)
                            {
                                byte[] tableFooterBytes = GetBytes(TableFooter);
                                fileStream.Write(tableFooterBytes, 0, tableFooterBytes.Length);
                                worksheetElement = this.AddWorkSheet(excelWorkbook, this.sheetName, ref currentSheet);
                                this.FileWriteElement(fileStream, worksheetElement, TableFooter.Length);
                                rowsExportedPerSheet = 0;
                            }

                            // Hidden rows are written unless the option is DoNotExport;
                            // CreateRowElement marks them hidden under ExportAsHidden.
                            if (this.IsVisibleRow(row) || this.hiddenRowOption != HiddenOption.DoNotExport)
                            {
                                RowElement excelRow = this.CreateRowElement(excelWorkbook, row);                                
                                FileWriteElement(fileStream, excelRow);
                                rowsExportedPerSheet++;
                            }
                        }
                    }
                }

                // Runs after the stream is closed, since it reopens the file exclusively; it
                // prepends the header and styles and appends the closing tags.
                this.FinishXmlFile(fileName, excelWorkbook);
                ControlTraceMonitor.TrackAtomicFeature(this.radGridView, "Export", fileName);
            }
            finally
            {
                this.applicationDoEvents = false;
                this.radGridView.TableElement.ResumeLayout(true, true);

                // A NullReferenceException while restoring the current row is ignored so the
                // remaining state is still restored.
                try
                {
                    this.radGridView.CurrentRow = currentRow;
                }
                catch (NullReferenceException)
                {
                }

                // Paging is turned back on only if this export turned it off; the saved page is
                // then shown again.
                if (enablePaging)
                {
                    if (this.pagingExportOption == PagingExportOption.ExportAllPages)
                    {
                        this.radGridView.EnablePaging = true;
                    }
                    this.radGridView.MasterTemplate.MoveToPage(pageIndex);
                }

                this.radGridView.TableElement.VScrollBar.Value = vScrollBarValue;
                this.radGridView.TableElement.HScrollBar.Value = hScrollBarValue;

                eventDispatcher.ResumeEvent(EventDispatcher.CellValidating);
                eventDispatcher.ResumeEvent(EventDispatcher.CellValidated);
                eventDispatcher.ResumeEvent(EventDispatcher.RowValidating);
                eventDispatcher.ResumeEvent(EventDispatcher.RowValidated);
                eventDispatcher.ResumeEvent(EventDispatcher.SelectionChanging);
                eventDispatcher.ResumeEvent(EventDispatcher.SelectionChanged);
            }
        }

        /// <summary>
        /// Without hierarchy export this is the row's own IsVisible. With it, the row also counts
        /// as hidden when any ancestor reached through Parent as a row is hidden; the walk stops at
        /// the first hidden ancestor or at a parent that is not a row.
        /// </summary>
        private bool IsVisibleRow(GridViewRowInfo gridRowInfo)
        {
            bool result = gridRowInfo.IsVisible;
            if(this.exportHierarchy && result)
            {
                do
                {
                    gridRowInfo = gridRowInfo.Parent as GridViewRowInfo;
                    if(gridRowInfo != null)
                    {
                        result &= gridRowInfo.IsVisible;
                    }
                }
                while(gridRowInfo != null && result);                
            }

            return result;
        }

        #endregion

        #region [Add Custom Excel Row]
        

        /// <summary>
        /// Appends a row of values to a table, for example from an ExcelTableCreated handler, and
        /// adds a new style that the caller can fill in before FinishXmlFile renders the styles. A
        /// null value leaves that cell's data unset. The last cell merges across the remaining
        /// columns: with 5 columns and 2 values it gets MergeAcross 3, so the row spans all 5.
        /// </summary>
        public SingleStyleElement AddCustomExcelRow(TableElement excelTableElement, int rowHeight, params object[] cellValues)
        {
            string styleId = string.Format("CustomRow{0}", this.styleIDNum);
            SingleStyleElement customStyle = new SingleStyleElement(styleId);
            RowElement customRowElement = new RowElement();
            SetExcelRowElementHeight(customRowElement, rowHeight);
            for (int i = 0; i < cellValues.Length; i++)
            {
                CellElement cell = new CellElement();
                if (cellValues[i] != null)
                {
                    cell.Data.DataItem = cellValues[i];
                }

                if (i == cellValues.Length - 1)
                {
                    cell.MergeAcross = excelTableElement.Columns.Count - (i + 1);
                }

                cell.StyleValue = styleId;
                customRowElement.Cells.Add(cell);
            }

            excelTableElement.Rows.Add(customRowElement);
            // Added without AddStyleElement's duplicate check, and the counter is advanced, so
            // each call yields a distinct CustomRow id.
            excelTableElement.Workbook.Styles.Add(customStyle);
            this.styleIDNum++;

            return customStyle;
        }
        #endregion

        /// <summary>
        /// Counts the columns AddColumnElements would define; a group row's merged cell spans this
        /// many.
        /// </summary>
        private int GetVisibleColumnCount()
        {
            int count = 0;
            foreach (GridViewDataColumn column in this.radGridView.Columns)
            {
                if (this.hiddenColumnOption != HiddenOption.DoNotExport || column.IsVisible)
                {
                    if (this.radGridView.ShowGroupedColumns || !column.IsGrouped)
                    {
                        count++;
                    }
                }
            }

            return count; 
        } 
    }
}
