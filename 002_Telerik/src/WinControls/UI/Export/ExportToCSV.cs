using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Telerik.WinControls.Analytics;
using Telerik.WinControls.Data;
using Telerik.WinControls.Export;
using Telerik.WinControls.UI.Export.CSV;

namespace Telerik.WinControls.UI.Export
{
    /// <summary>
    /// Writes each grid row to the file as soon as it is reached. Grid state is changed for the
    /// export and put back in a finally block.
    /// </summary>
    public class ExportToCSV : IExportGridTo
    {
        #region - Fields and Properties -

        private RadGridView radGridView;
        private string rowDelimiter;
        private string columnDelimiter;
        private HiddenOption hiddenColumnOption = HiddenOption.Skip;
        private HiddenOption hiddenRowOption = HiddenOption.Skip;
        private PagingExportOption pagingExportOption;
        private SummariesOption summariesExportOption;
        private ChildViewExportMode childViewExportMode;
        /// <summary>
        /// Replaces whatever extension the file name passed to RunExport carries.
        /// </summary>
        private string fileExtension = "csv";
        private bool exportHierarchy;
        private bool encloseDataWithQuotes = true;
        /// <summary>
        /// True only while an export that was marshalled to the UI thread is running. It makes the
        /// row loop pump messages.
        /// </summary>
        private bool application_doEvents;
        private Encoding encoding;

        /// <summary>
        /// Get or sets a <see cref="string"/> row delimiter
        /// </summary>
        public string RowDelimiter
        {
            get { return this.rowDelimiter; }
            set { this.rowDelimiter = value; }
        }

        /// <summary>
        /// Get or sets a <see cref="string"/> column delimiter
        /// </summary>
        public string ColumnDelimiter
        {
            get { return this.columnDelimiter; }
            set { this.columnDelimiter = value; }
        }

        /// <summary>
        /// Gets or sets a <see cref="bool"/> value
        /// </summary>
        public bool ExportHierarchy
        {
            get { return this.exportHierarchy; }
            set { this.exportHierarchy = value; }
        }

        /// <summary>
        /// Gets or sets a <see cref="HiddenOption"/> value which determines whether to export hidden columns. 
        /// It can be <c>HiddenOption.Export</c> or <c>HiddenOption.Skip</c> (<c>HiddenOption.Unexport</c> is not supported).
        /// </summary>
        public HiddenOption HiddenColumnOption
        {
            get { return this.hiddenColumnOption; }
            set
            {
                // Unexport is ignored silently and the previous value stays.
                if (value == HiddenOption.Unexport)
                    return;
                this.hiddenColumnOption = value;
            }
        }

        /// <summary>
        /// Gets or sets a <see cref="HiddenOption"/> value which determines whether to export hidden rows. 
        /// It can be <c>HiddenOption.Export</c> or <c>HiddenOption.Skip</c> (<c>HiddenOption.Unexport</c> is not supported).
        /// </summary>
        public HiddenOption HiddenRowOption
        {
            get { return this.hiddenRowOption; }
            set
            {
                if (value == HiddenOption.Unexport)
                    return;
                this.hiddenRowOption = value;
            }
        }

        /// <summary>
        /// Gets or sets a <see cref="SummariesOption"/> value which determines whether to export summary rows or not and which ones.
        /// </summary>
        public SummariesOption SummariesExportOption
        {
            get { return this.summariesExportOption; }
            set { this.summariesExportOption = value; }
        }

        /// <summary>
        /// Gets or sets a <see cref="PagingExportOption"/> value which determines whether to export entire grid data (using data paging if it is enabled) or only the current page.
        /// </summary>
        public PagingExportOption PagingExportOption
        {
            get { return this.pagingExportOption; }
            set { this.pagingExportOption = value; }
        }

        /// <summary>
        /// Gets or sets a <see cref="ChildViewExportMode"/> value which determines whether to export all child views or only the current one in a hierarchical grid or 
        /// determines which child view to export where the decision is made in the <see cref="ChildViewExporting"/> event.
        /// </summary>
        public ChildViewExportMode ChildViewExportMode
        {
            get { return this.childViewExportMode; }
            set { this.childViewExportMode = value; }
        }

        /// <summary>
        /// Gets or sets a <see cref="string"/> value which determines the file extension that will be used when exporting.
        /// </summary>
        public string FileExtension
        {
            get { return this.fileExtension; }
            set { this.fileExtension = value; }
        }

        /// <summary>
        /// Gets or sets a <see cref="RadGridView"/> object that will be exported.
        /// </summary>
        public RadGridView RadGridViewToExport
        {
            get { return this.radGridView; }
            set { this.radGridView = value; }
        }

        /// <summary>
        /// Gets or sets a boolean value that determines whether to enclose data with quotes when the export format is csv.
        /// </summary>
        public bool EncloseDataWithQuotes
        {
            get { return this.encloseDataWithQuotes; }
            set { this.encloseDataWithQuotes = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="Encoding"/> that is used to export the data. The default value is <see cref="Encoding.UTF8">UTF8</see>
        /// </summary>
        public Encoding Encoding
        {
            get { return this.encoding; }
            set { this.encoding = value; }
        }

        #endregion

        #region - Constructors -

        public ExportToCSV(RadGridView radGridView)
        {
            this.radGridView = radGridView;
            this.encoding = Encoding.UTF8;
            // Taken from the current culture, so the same grid can produce different separators on
            // machines with different regional settings.
            this.columnDelimiter = Thread.CurrentThread.CurrentCulture.TextInfo.ListSeparator;
            this.rowDelimiter = Environment.NewLine;
        }

        #endregion

        #region - Events -

        /// <summary>
        /// Occurs when the export process reaches a child view.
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
        /// Occurs when a new cell in created and is ready for rendering.
        /// </summary>
        public event CSV.CSVCellFormattingEventHandler CSVCellFormatting;
        protected virtual void OnCSVCellFormatting(CSV.CSVCellFormattingEventArgs e)
        {
            if(CSVCellFormatting != null)
            {
                CSVCellFormatting(this, e);
            }
        }

        /// <summary>
        /// Occurs when the export mechanism has finished building the table element which will be exported.
        /// </summary>
        public event CSV.CSVTableCreatedEventHandler CSVTableCreated;
        protected virtual void OnCSVTableCreated(CSV.CSVTableCreatedEventArgs e)
        {
            if (CSVTableCreated != null)
            {
                CSVTableCreated(this, e);
            }
        }

        #endregion

        /// <summary>
        /// Initiates the export process
        /// </summary>
        public void RunExport(string fileName)
        {
            // Invoke blocks the calling thread until the export on the UI thread finishes.
            // DoEvents keeps that thread pumping messages meanwhile, which lets other handlers run
            // mid-export.
            if (this.radGridView.InvokeRequired)
            {
                this.application_doEvents = true;

                this.radGridView.Invoke(new RunExportCallback(this.RunExportCall), new object[] { fileName });
                return;
            }

            this.RunExportCall(fileName);
        }

        #region - Private members -

        private delegate void RunExportCallback(string fileName);
        private void RunExportCall(string fileName)
        {
            // Captured before the try block so the finally block always has a state to restore,
            // even if writing fails.
            GridExportState state = this.SaveGridState();
            try
            {
                // "C:\out\report.txt" with FileExtension "csv" becomes "C:\out\report.csv". A bare
                // file name resolves against the current directory.
                fileName = Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName) + "." + fileExtension);

                CSV.TableElement csvTableElement = new CSV.TableElement();
                CSVTableCreatedEventArgs args = new CSVTableCreatedEventArgs(csvTableElement);
                // Handlers may add rows, for example through AddCustomCSVRow. Those rows are
                // written before any grid row.
                this.OnCSVTableCreated(args);
                // FileMode.Create truncates an existing file.
                using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Write, 1024 * 32, false))
                {
                    // Only rows present at this point are rendered as a table. Grid rows added
                    // later are written one at a time.
                    if (csvTableElement.Rows.Count > 0)
                    {
                        this.FileWriteElement(stream, csvTableElement);
                    }

                    ExportGridTraverser traverser = new ExportGridTraverser(radGridView.MasterView);
                    traverser.ProcessHierarchy = exportHierarchy;
                    while (traverser.MoveNext())
                    {
                        if (this.application_doEvents)
                        {
                            Application.DoEvents();
                        }

                        GridViewRowInfo rowInfo = traverser.Current;

                        // Picks the child view before the row is handled. ExportFromFirst always
                        // takes the first view, whatever was active. CurrentView leaves ActiveView
                        // alone.
                        if (rowInfo is GridViewHierarchyRowInfo && ((GridViewHierarchyRowInfo)rowInfo).Views.Count > 0)
                        {
                            GridViewHierarchyRowInfo hierarchyRowInfo = (GridViewHierarchyRowInfo)rowInfo;
                            switch (this.ChildViewExportMode)
                            {
                                case ChildViewExportMode.ExportFromFirst:
                                    hierarchyRowInfo.ActiveView = hierarchyRowInfo.Views[0];
                                    break;
                                case ChildViewExportMode.ChooseView:
                                    // The handler gets the current index and may change
                                    // ActiveViewIndex. The chosen index must exist in Views.
                                    ChildViewExportingEventArgs cvArgs = new ChildViewExportingEventArgs(hierarchyRowInfo.Views.IndexOf(hierarchyRowInfo.ActiveView), hierarchyRowInfo);
                                    this.OnChildViewExporting(cvArgs);
                                    hierarchyRowInfo.ActiveView = hierarchyRowInfo.Views[cvArgs.ActiveViewIndex];
                                    break;
                            }
                        }

                        // Only header, data, hierarchy and summary rows are written. Every other
                        // row type is skipped.
                        if (rowInfo is GridViewTableHeaderRowInfo ||
                            rowInfo is GridViewDataRowInfo ||
                            rowInfo is GridViewHierarchyRowInfo ||
                            (rowInfo is GridViewSummaryRowInfo && this.summariesExportOption != SummariesOption.DoNotExport))
                        {
                            if (rowInfo is GridViewSummaryRowInfo)
                            {
                                SystemRowPosition position = ((GridViewSummaryRowInfo)rowInfo).RowPosition;

                                // ExportTopSummaries drops bottom summaries and
                                // ExportBottomSummaries drops top ones. Any other exporting option
                                // keeps both.
                                if (this.summariesExportOption == SummariesOption.ExportTopSummaries && position == SystemRowPosition.Bottom ||
                                    this.summariesExportOption == SummariesOption.ExportBottomSummaries && position == SystemRowPosition.Top)
                                {
                                    continue;
                                }
                            }

                            // Since Unexport can never be set, a hidden row is written only when
                            // the option is Export.
                            if (rowInfo.IsVisible || this.hiddenRowOption != HiddenOption.Skip)
                            {
                                // Rows without cells are skipped, so they add no empty lines.
                                if (rowInfo.Cells.Count > 0)
                                {
                                    this.AddCSVRow(rowInfo, stream, csvTableElement);
                                }
                            }
                        }
                    }
                    ControlTraceMonitor.TrackAtomicFeature(this.radGridView, "Export", fileName);
                }
            }
            finally
            {
                // Cleared so that a later direct call on the UI thread does not pump messages.
                this.application_doEvents = false;
                this.RestoreGridState(state);
            }
        }

        /// <summary>
        /// Stores the current grid view state and suspends all events which may affect the export.
        /// </summary>
        private GridExportState SaveGridState()
        {
            // Validation and selection events are suspended so that clearing CurrentRow and
            // traversing rows do not reach user handlers. RestoreGridState must resume this same
            // list.
            EventDispatcher eventDispatcher = this.RadGridViewToExport.MasterTemplate.EventDispatcher;
            eventDispatcher.SuspendEvent(EventDispatcher.CellValidating);
            eventDispatcher.SuspendEvent(EventDispatcher.CellValidated);
            eventDispatcher.SuspendEvent(EventDispatcher.RowValidating);
            eventDispatcher.SuspendEvent(EventDispatcher.RowValidated);
            eventDispatcher.SuspendEvent(EventDispatcher.SelectionChanging);
            eventDispatcher.SuspendEvent(EventDispatcher.SelectionChanged);

            GridExportState state = new GridExportState(
                this.RadGridViewToExport.CurrentRow,
                this.RadGridViewToExport.TableElement.VScrollBar.Value,
                this.RadGridViewToExport.TableElement.HScrollBar.Value,
                this.RadGridViewToExport.EnablePaging,
                this.RadGridViewToExport.MasterTemplate.PageIndex,
                this.RadGridViewToExport.MasterTemplate.ShowGroupedColumns);

            // Selection is copied now so it can be re-applied once paging and layout are restored.
            foreach (GridViewRowInfo row in this.RadGridViewToExport.SelectedRows)
            {
                state.SelectedRows.Add(row);
            }

            foreach (GridViewCellInfo cell in this.RadGridViewToExport.SelectedCells)
            {
                state.SelectedCells.Add(cell);
            }

            // Cleared only after CurrentRow was captured and events were suspended, so no
            // selection events fire.
            this.RadGridViewToExport.CurrentRow = null;
            // Layout stays suspended for the whole export. RestoreGridState resumes it.
            this.RadGridViewToExport.TableElement.SuspendLayout();

            // Turning paging off exposes every row to the traverser. With CurrentPage, paging
            // stays on and only the visible page is exported.
            if (this.RadGridViewToExport.EnablePaging && this.pagingExportOption == PagingExportOption.AllPages)
            {
                this.RadGridViewToExport.EnablePaging = false;
            }
            return state;
        }

        /// <summary>
        /// Restore the grid state after the export is complete.
        /// </summary>
        private void RestoreGridState(GridExportState state)
        {
            this.RadGridViewToExport.MasterTemplate.ShowGroupedColumns = state.ShowGroupedColumns;
            // Resumed before the current row, page and scroll positions are restored, so these are
            // applied to a laid-out grid.
            this.RadGridViewToExport.TableElement.ResumeLayout(true, true); 

            this.RadGridViewToExport.CurrentRow = state.CurrentRow;

            // PagingState is the original EnablePaging. Paging is switched back on only when this
            // export turned it off, and then the saved page is reloaded.
            if (state.PagingState)
            {
                if (this.pagingExportOption == PagingExportOption.AllPages)
                {
                    this.RadGridViewToExport.EnablePaging = true;
                }

                this.RadGridViewToExport.MasterTemplate.MoveToPage(state.CurrentPageIndex);
            }

            foreach (GridViewRowInfo rowInfo in state.SelectedRows)
            {
                rowInfo.IsSelected = true;
            }

            foreach (GridViewCellInfo cellInfo in state.SelectedCells)
            {
                cellInfo.IsSelected = true;
            }          

            // Set last, after paging and layout have settled, so the saved offsets apply to the
            // final row set.
            this.RadGridViewToExport.TableElement.VScrollBar.Value = state.VScrollBarValue;
            this.RadGridViewToExport.TableElement.HScrollBar.Value = state.HScrollBarValue;

            EventDispatcher eventDispatcher = this.RadGridViewToExport.MasterTemplate.EventDispatcher;
            eventDispatcher.ResumeEvent(EventDispatcher.CellValidating);
            eventDispatcher.ResumeEvent(EventDispatcher.CellValidated);
            eventDispatcher.ResumeEvent(EventDispatcher.RowValidating);
            eventDispatcher.ResumeEvent(EventDispatcher.RowValidated);
            eventDispatcher.ResumeEvent(EventDispatcher.SelectionChanging);
            eventDispatcher.ResumeEvent(EventDispatcher.SelectionChanged);
        }

        private Telerik.WinControls.UI.Export.CSV.RowElement CreateRowElement(GridViewRowInfo gridViewRowInfo, bool isFirstRow)
        {
            CSV.RowElement rowElement = new CSV.RowElement();
            rowElement.ColumnDelimiter = this.ColumnDelimiter;
            // Each row carries the delimiter that separates it from the previous one. The table's
            // first row gets none, so the output has no leading blank line.
            rowElement.RowDelimiter = isFirstRow ? null : this.RowDelimiter;

            if (this.exportHierarchy)
            {
                // Child rows are shifted right by one blank cell per level. An indent of 2 gives
                // two " " cells before the data.
                int indent = Utils.GetRowExportIndent(gridViewRowInfo);
                for (int i = 0; i < indent; i++)
                {
                    CSV.CellElement cell = new CSV.CellElement();
                    cell.Value = " ";
                    rowElement.Cells.Add(cell);
                }
            }

            // Checked once per row so that event args are built only when a handler exists.
            bool subscribedToCellFormattingEvent = this.CSVCellFormatting != null;

            for (int i = 0; i < gridViewRowInfo.Cells.Count; i++)
            {
                // Hidden columns are kept only when the option is Export.
                if (gridViewRowInfo.Cells[i].ColumnInfo.IsVisible || this.hiddenColumnOption != HiddenOption.Skip)
                {
                    CSV.CellElement cellElement = CreateCellElement(gridViewRowInfo.Cells[i]);
                    if(subscribedToCellFormattingEvent)
                    {
                        // i counts all of the row's cells, including skipped hidden ones, so it
                        // can differ from the output column. The handler edits cellElement after
                        // its value is set.
                        CSV.CSVCellFormattingEventArgs args =
                            new CSV.CSVCellFormattingEventArgs(gridViewRowInfo.Index, i, gridViewRowInfo.GetType(), gridViewRowInfo.Cells[i], cellElement, gridViewRowInfo.Cells[i].Value);
                        this.OnCSVCellFormatting(args);
                    }

                    rowElement.Cells.Add(cellElement);
                }
            }

            return rowElement;
        }

        /// <summary>
        /// Creates a <see cref="CSV.CellElement"/>
        /// </summary>
        /// <param name="gridCell"><see cref="GridViewCellInfo"/> which represents the element</param>
        private CSV.CellElement CreateCellElement(GridViewCellInfo gridCell)
        {
                CSV.CellElement cell = new CSV.CellElement();
                cell.EncloseDataWithQuotes = this.EncloseDataWithQuotes;

                object value = null;
            

                // Header rows export HeaderText, and summary rows export the computed summary
                // rather than cell values.
                if (gridCell.RowInfo is GridViewTableHeaderRowInfo)
                {
                    value = gridCell.ColumnInfo.HeaderText;
                }
                else if (gridCell.RowInfo is GridViewSummaryRowInfo)
                {
                    value = ((GridViewSummaryRowInfo)gridCell.RowInfo).GetSummary(gridCell.ColumnInfo as GridViewDataColumn);
                }
                else if (gridCell.Value != null)
                {
                    // Combo columns with a DisplayMember export the looked-up display value
                    // instead of the stored key.
                    if (gridCell.ColumnInfo is GridViewComboBoxColumn && ((GridViewComboBoxColumn)gridCell.ColumnInfo).DisplayMember != null)
                    {
                        value = ((GridViewComboBoxColumn)gridCell.ColumnInfo).GetLookupValue(gridCell.Value);
                    }
                    else
                    {
                        value = gridCell.Value;
                    }
                }

                // Null values become empty cells.
                if (value == null)
                {
                    value = string.Empty;
                }

                // ToString follows the current culture, so numbers and dates are formatted
                // differently on machines with different regional settings.
                cell.Value = value.ToString();

                return cell;
            
        }

        /// <summary>
        /// Writes a csv element to the stream
        /// </summary>
        /// <param name="stream"><see cref="System.IO.Stream"/>that wraps the file stream</param>
        /// <param name="csvElement"><see cref="CSV.ElementBase"/> to export</param>
        private void FileWriteElement(Stream stream, CSV.ElementBase csvElement)
        {             
            // Each call encodes only the text of this element. Encoding.GetBytes never emits a
            // preamble, so a UTF-8 file gets no byte-order mark.
            StringBuilder sb = new StringBuilder();
            csvElement.Render(sb);

            Byte[] info = this.GetBytes(sb.ToString());

            stream.Write(info, 0, info.Length);
        }

        /// <summary>
        /// Converts passed string to byte array
        /// </summary>
        /// <param name="s">string, that you want to convert in byte array</param>
        private Byte[] GetBytes(string s)
        {
            return this.encoding.GetBytes(s);
        }

        /// <summary>
        /// Adds row component to the csv element
        /// </summary>
        /// <param name="gridRowInfo"><see cref="GridViewRowInfo"/></param>
        /// <param name="stream"><see cref="System.IO.Stream"/> that wraps the file stream</param>
        /// <param name="csvTableElement"><see cref="CSV.TableElement"/></param>
        private void AddCSVRow(GridViewRowInfo gridRowInfo, Stream stream, CSV.TableElement csvTableElement)
        {
            // The count includes custom rows added in CSVTableCreated, so the first grid row gets
            // a delimiter when such rows exist.
            CSV.RowElement rowElement = this.CreateRowElement(gridRowInfo, csvTableElement.Rows.Count == 0);

            // Written rows stay in the table, so memory grows with the number of exported rows.
            csvTableElement.Rows.Add(rowElement);
            this.FileWriteElement(stream, rowElement);
        }

        #endregion

        #region - Custom csv rows-

        /// <summary>
        /// Adds custom csv row to the end of the passed csv table element
        /// </summary>
        /// <param name="csvTableElement"><see cref="CSV.TableElement"/> where the custom row will be added</param>
        /// <param name="cellValues"><see cref="CSV.CellElement"/> values, which are rendered in separate columns</param>
        public void AddCustomCSVRow(CSV.TableElement csvTableElement, params string[] cellValues)
        {
            // Only adds the row to the table and never writes it. RunExport writes custom rows
            // only when they exist at the time CSVTableCreated returns.
            CSV.RowElement rowElement = new CSV.RowElement();
            rowElement.ColumnDelimiter = ColumnDelimiter;
            // Same separator rule as grid rows: the table's first row gets no row delimiter.
            rowElement.RowDelimiter = csvTableElement.Rows.Count == 0 ? null : this.RowDelimiter;

            // cellValues must not be null. An empty array adds a row with no cells.
            for (int i = 0; i < cellValues.Length; i++)
            {

                CSV.CellElement cell = new CSV.CellElement();
                // Null or empty values leave the cell's default Value. EncloseDataWithQuotes is
                // not copied here, so custom cells keep CellElement's default.
                if (!string.IsNullOrEmpty(cellValues[i]))
                {
                    cell.Value = cellValues[i];
                }
                rowElement.Cells.Add(cell);

            }
            csvTableElement.Rows.Add(rowElement);
        }
        #endregion
    }
}
