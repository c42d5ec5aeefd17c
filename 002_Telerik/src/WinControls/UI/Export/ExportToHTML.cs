/*
 * Exports a RadGridView to an HTML file by streaming pieces of markup to disk: a document head
 * carrying a base "tr" style, one column element per exportable column, one row element per
 * traversed grid row, and then fixed closing tags. RunExport moves the work onto the grid's UI
 * thread when needed. RunExportCall suspends validation and selection events, clears the current
 * row and, if asked, turns paging off, and it restores all of that in a finally block.
 * CreateHtmlTableElement collects columns through GetAllColumns and walks rows with
 * ExportGridTraverser, turning each row into HTML through CreateRowElement. When visual settings
 * are exported, CreateRowElement builds short-lived row and cell elements through the grid's
 * providers so it can read their fonts, colors and alignment. Settings are stored in fields by the
 * properties, and baseCellElement, baseStyleCollection, rowProvider and cellProvider are shared
 * state that one export run fills in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;
using System.Text;
using Telerik.WinControls.Export;
using Telerik.WinControls.UI.Export.HTML;
using Telerik.WinControls.UI.Export;
using Telerik.WinControls.UI;
using Telerik.WinControls.Analytics;

namespace Telerik.WinControls.UI.Export
{
    /// <summary>
    /// class responsible for html export
    /// </summary>
    public partial class ExportToHTML : IExportGridTo
    {
        #region Private fields
        /// <summary>
        /// the used gridview
        /// </summary>
        private RadGridView radGridView;
        /// <summary>
        /// the proper export setting
        /// </summary>
        private bool autoSizeColumns;
        /// <summary>
        /// Filters summary rows in CreateHtmlTableElement: DoNotExport drops them all,
        /// ExportOnlyBottom drops top-positioned ones and ExportOnlyTop drops bottom-positioned
        /// ones.
        /// </summary>
        private SummariesOption summariesExportOption;
        /// <summary>
        /// With DoNotExport, hidden columns are left out of the column list and their cells are
        /// skipped; with ExportAndHideHiddenCells the cells are written with "visibility:
        /// collapse".
        /// </summary>
        private HiddenOption hiddenColumnOption = HiddenOption.DoNotExport;
        /// <summary>
        /// With DoNotExport, invisible rows are skipped; with ExportAndHideHiddenCells they are
        /// written with "visibility: collapse" on the row.
        /// </summary>
        private HiddenOption hiddenRowOption = HiddenOption.DoNotExport;
        /// <summary>
        /// ExportAllPages turns grid paging off for the length of the export so the traverser sees
        /// every row, and the finally block in RunExportCall turns it back on.
        /// </summary>
        private PagingExportOption pagingExportOption;
        /// <summary>
        /// Decides which child view a hierarchy row makes active before it is exported: the first
        /// view, the view picked in the ChildViewExporting handler, or the current one for any
        /// other mode.
        /// </summary>
        private ChildViewExportMode childViewExportMode;
        /// <summary>
        /// Given to the traverser as ProcessHierarchy, and makes CreateRowElement put empty indent
        /// cells in front of each row.
        /// </summary>
        private bool exportHierarchy;
        /// <summary>
        /// When true, CreateRowElement builds temporary visual elements to read cell styles, row
        /// height and alternating row color. When false, rows carry only values plus any
        /// hidden-item styles.
        /// </summary>
        private bool exportVisualSettings;
        /// <summary>
        /// the proper export setting
        /// </summary>
        private string fileExtension = "htm";
        /// <summary>
        /// the proper export setting
        /// </summary>
        private string tableCaption;
        /// <summary>
        /// the proper export setting
        /// </summary>
        private int borderThickness = 0;
        /// <summary>
        /// the proper export setting
        /// </summary>
        private float scale = 1;
        /// <summary>
        /// the proper export setting
        /// </summary>
        private Font font = null;
        /// <summary>
        /// the proper export setting
        /// </summary>
        private Encoding encoding = Encoding.UTF8;
        /// <summary>
        /// the proper export setting
        /// </summary>
        private bool exportImages = true;
        /// <summary>
        /// the proper export setting
        /// </summary>
        private bool scaleImages;
        /// <summary>
        /// the base style for all cell styles
        /// </summary>
        private StyleValuesCollection baseStyleCollection;
        /// <summary>
        /// the base style for all cell styles - types GridViewCellElement
        /// </summary>
        private GridCellElement baseCellElement;
        /// <summary>
        /// the size of the exported to html table if the autoSizeColumns property is set to fitWidthSize
        /// </summary>
        private int fitWidthSize;
        /// <summary>
        /// The row element provider. Being used to create needed elements.
        /// </summary>
        private RowElementProvider rowProvider;
        /// <summary>
        /// The cell element provider. Being used to create needed elements.
        /// </summary>
        private CellElementProvider cellProvider;

        /// <summary>
        /// Set to true only when RunExport has to marshal through Invoke. While it is true, each
        /// traverser step in CreateHtmlTableElement calls Application.DoEvents, and that method's
        /// finally block sets it back to false through its ref parameter.
        /// </summary>
        private bool application_doEvents;

        /// <summary>
        /// Created on the first call to GetSparkImage and reused for every later sparkline cell; it
        /// is added once to the grid's TableElement so it can render.
        /// </summary>
        private RadSparklineElement sparkline;
        /// <summary>
        /// Created once, from the SeriesType of the column passed on the first GetSparkImage call.
        /// Its data points are cleared and refilled for every cell.
        /// </summary>
        private SparkSeries series;

        #endregion

        #region Public properties
        /// <summary>
        /// When true, columns are written as auto-sized and both FitWidthSize and the grid column
        /// widths are ignored for the column elements.
        /// </summary>
        public bool AutoSizeColumns
        {
            get
            {
                return this.autoSizeColumns;
            }
            set
            {
                this.autoSizeColumns = value;
            }
        }

        public bool ExportHierarchy
        {
            set
            {
                this.exportHierarchy = value;
            }
        }

        /// <summary>
        /// A value greater than zero rescales every column so the widths add up to this size, and
        /// the widths are then written in "mm" units; zero or less keeps the grid widths.
        /// </summary>
        public int FitWidthSize
        {
            set
            {
                this.fitWidthSize = value;
            }
        }

        public SummariesOption SummariesExportOption
        {
            set
            {
                this.summariesExportOption = value;
            }
        }

        /// <summary>
        /// Read once per hierarchy row in CreateHtmlTableElement; setting it after RunExport has
        /// started has no effect on rows already written.
        /// </summary>
        public ChildViewExportMode ChildViewExportMode
        {
            get
            {
                return this.childViewExportMode;
            }
            set
            {
                this.childViewExportMode = value;
            }
        }

        public HiddenOption HiddenColumnOption
        {
            set
            {
                this.hiddenColumnOption = value;
            }
        }

        public HiddenOption HiddenRowOption
        {
            set
            {
                this.hiddenRowOption = value;
            }
        }

        public PagingExportOption PagingExportOption
        {
            set
            {
                this.pagingExportOption = value;
            }
        }

        /// <summary>
        /// Replaces the grid passed to the constructor; it has to be set before RunExport, because
        /// every step reads this field.
        /// </summary>
        public RadGridView RadGridViewToExport
        {
            set
            {
                this.radGridView = value;
            }
        }

        /// <summary>
        /// Given without a leading dot: RunExportCall swaps the extension of the supplied file name
        /// for this value and adds the dot itself.
        /// </summary>
        public string FileExtension
        {
            set
            {
                this.fileExtension = value;
            }
        }

        /// <summary>
        /// Passed to HtmlExportElement when the export starts; HTMLTableCaptionFormatting can
        /// change the caption element after that.
        /// </summary>
        public string TableCaption
        {
            set
            {
                this.tableCaption = value;
            }
        }

        /// <summary>
        /// The attribute matches the field's own default of false.
        /// </summary>
        [DefaultValue(false)]
        public bool ExportVisualSettings
        {
            set
            {
                this.exportVisualSettings = value;
            }
        }

        /// <summary>
        /// Copied to the table element's BorderThickness before anything is written.
        /// </summary>
        public int TableBorderThickness
        {
            set
            {
                this.borderThickness = value;
            }
        }

        /// <summary>
        /// Multiplies column widths, row heights and font sizes. For example, a 12pt font with
        /// Scale 1.5 is written as "18pt", and a 20-pixel row as "30px".
        /// </summary>
        public float Scale
        {
            set
            {
                this.scale = value;
            }
        }

        /// <summary>
        /// When set, this font replaces each element's own font in every style collection; null
        /// keeps the element fonts.
        /// </summary>
        public System.Drawing.Font Font
        {
            set
            {
                this.font = value;
            }
        }

        /// <summary>
        /// Used by GetBytes for every string written to the file, so the bytes on disk follow this
        /// encoding from the head through the closing tags.
        /// </summary>
        public System.Text.Encoding Encoding
        {
            get
            {
                return this.encoding;
            }
            set
            {
                this.encoding = value;
            }
        }

        public bool ExportImages
        {
            get
            {
                return this.exportImages;
            }
            set
            {
                this.exportImages = value;
            }
        }

        public bool ScaleImages
        {
            get
            {
                return this.scaleImages;
            }
            set
            {
                this.scaleImages = value;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Only the grid is needed here; every other setting keeps its field default until a
        /// property changes it.
        /// </summary>
        public ExportToHTML(RadGridView gridToExport)
        {
            //Initialize export data
            this.radGridView = gridToExport;
            this.encoding = Encoding.UTF8;
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Raised only when ChildViewExportMode is ExportWithCallback. The handler's
        /// ActiveViewIndex picks the child view that becomes active.
        /// </summary>
        public event ChildViewExportingEventHandler ChildViewExporting;
        /// <summary>
        /// raised when a child template is to be exported
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnChildViewExporting(ChildViewExportingEventArgs e)
        {
            // Handlers are called only when someone has subscribed; otherwise the export goes on
            // with the values it already built.
            if (this.ChildViewExporting != null)
            {
                this.ChildViewExporting(this, e);
            }
        }

        /// <summary>
        /// raised when the current cell is to be exported
        /// </summary>
        public event HTMLCellFormattingEventHandler HTMLCellFormatting;
        /// <summary>
        /// Raised once for every exported cell, after styles are set and before escaping. Values or
        /// styles a handler changes are therefore still escaped.
        /// </summary>
        protected virtual void OnHTMLCellFormatting(HTMLCellFormattingEventArgs e)
        {
            if (this.HTMLCellFormatting != null)
            {
                this.HTMLCellFormatting(this, e);
            }
        }

        /// <summary>
        /// Raised once per export, on the caption element, before the output file is created.
        /// </summary>
        public event HTMLTableCaptionFormattingEventHandler HTMLTableCaptionFormatting;
        protected virtual void OnHTMLTableCaptionFormatting(HTMLTableCaptionFormattingEventArgs e)
        {
            if (this.HTMLTableCaptionFormatting != null)
            {
                this.HTMLTableCaptionFormatting(this, e);
            }
        }
        #endregion

        /// <summary>
        /// Starts the process of exporting the gridview into Html format
        /// </summary>
        /// <param name="fileName">Output file</param>
        public void RunExport(string fileName)
        {
            // When called from another thread, the export runs synchronously on the grid's thread
            // through Invoke, and message pumping is turned on for the row loop.
            if (this.radGridView.InvokeRequired)
            {
                this.application_doEvents = true;
                this.radGridView.Invoke(new RunExportCallback(RunExportCall), new object[] { fileName });
            }
            else
            {
                this.RunExportCall(fileName);
            }
        }

        private delegate void RunExportCallback(string fileName);

        private void RunExportCall(string fileName)
        {
            // Validation and selection events are suspended so that clearing CurrentRow, changing
            // paging and creating temporary elements do not reach user handlers. Each one is
            // resumed in the finally block, even if writing fails.
            EventDispatcher eventDispatcher = this.radGridView.MasterTemplate.EventDispatcher;
            eventDispatcher.SuspendEvent(EventDispatcher.CellValidating);
            eventDispatcher.SuspendEvent(EventDispatcher.CellValidated);
            eventDispatcher.SuspendEvent(EventDispatcher.RowValidating);
            eventDispatcher.SuspendEvent(EventDispatcher.RowValidated);
            eventDispatcher.SuspendEvent(EventDispatcher.SelectionChanging);
            eventDispatcher.SuspendEvent(EventDispatcher.SelectionChanged);

            // Current row, scroll positions, paging flag and page index are saved here so the
            // finally block can put the grid back as it was.
            GridViewRowInfo oldRow = this.radGridView.CurrentRow;

            int verticalScroll = this.radGridView.TableElement.VScrollBar.Value;
            int horizontalScroll = this.radGridView.TableElement.HScrollBar.Value;

            bool enablePaging = this.radGridView.EnablePaging;
            int pageIndex = this.radGridView.MasterTemplate.PageIndex;

            // The current row is cleared before layout is suspended, and the saved oldRow is set
            // again after layout resumes.
            this.radGridView.CurrentRow = null;
            this.radGridView.TableElement.SuspendLayout();

            // Paging is turned off only when it was on and every page is wanted; exporting just
            // the current page keeps the grid paged.
            if (radGridView.EnablePaging)
            {
                if (this.pagingExportOption == PagingExportOption.ExportAllPages)
                {
                    this.radGridView.EnablePaging = false;
                }
            }
            try
            {
                // Only the extension changes and the directory stays the same. For example,
                // "report.html" with FileExtension "htm" becomes "report.htm".
                fileName = Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName) + "." + this.fileExtension);

                HtmlExportElement htmlDoc = new HtmlExportElement(tableCaption);
                htmlDoc.Table.BorderThickness = this.borderThickness;

                // The caption handler runs before the file is opened, so any change it makes is
                // already in place when the head is rendered.
                HTMLTableCaptionFormattingEventArgs args = new HTMLTableCaptionFormattingEventArgs(htmlDoc.Table.Caption);
                this.OnHTMLTableCaptionFormatting(args);
                // FileMode.Create truncates an existing file of the same name. Writes go through a
                // 32768-byte buffer.
                FileStream htmlFileStream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite, 32768, false);
                using (htmlFileStream)
                {
                    // When a base cell is found, its styles go into the head as the "tr" rule, and
                    // CreateRowElement later leaves out cell styles that match it.
                    this.baseCellElement = Utils.BaseCell.InitializeBaseCell(this.radGridView);
                    if (this.baseCellElement != null)
                    {
                        this.AddBaseStylesToHtmlDocument(htmlDoc);
                    }
                    // The head document is rendered with its last 26 characters removed. Column
                    // and row elements are then added after it, and FinishHTMLFile writes the
                    // closing tags.
                    this.FileWriteElement(htmlFileStream, htmlDoc, 26);

                    // The field itself is passed by ref, so the callee's finally block resets the
                    // flag for later exports.
                    this.CreateHtmlTableElement(htmlDoc.Table, htmlFileStream, ref this.application_doEvents);

                    this.FinishHTMLFile(htmlFileStream, htmlDoc);
                    ControlTraceMonitor.TrackAtomicFeature(this.radGridView, "Export", fileName);
                }
            }
            finally
            {
                // Restoring runs even after an exception, in this order: layout, current row,
                // paging and page, scroll bars, then events.
                this.radGridView.TableElement.ResumeLayout(true, true);

                try
                {
                    // A NullReferenceException while the old current row is set back is swallowed,
                    // so the rest of the restore still runs.
                    this.radGridView.CurrentRow = oldRow;
                }
                catch (NullReferenceException)
                {
                }

                // The saved page index is restored only when paging was on before the export;
                // scroll values are set after the page is restored.
                if (enablePaging)
                {
                    if (this.pagingExportOption == PagingExportOption.ExportAllPages)
                    {
                        this.radGridView.EnablePaging = true;
                    }

                    this.radGridView.MasterTemplate.MoveToPage(pageIndex);
                }

                this.radGridView.TableElement.VScrollBar.Value = verticalScroll;
                this.radGridView.TableElement.HScrollBar.Value = horizontalScroll;

                // These resume the same six events suspended at the start.
                eventDispatcher.ResumeEvent(EventDispatcher.CellValidating);
                eventDispatcher.ResumeEvent(EventDispatcher.CellValidated);
                eventDispatcher.ResumeEvent(EventDispatcher.RowValidating);
                eventDispatcher.ResumeEvent(EventDispatcher.RowValidated);
                eventDispatcher.ResumeEvent(EventDispatcher.SelectionChanging);
                eventDispatcher.ResumeEvent(EventDispatcher.SelectionChanged);
            }
        }

        /// <summary>
        /// after the call of this method are added in the used htmlTableElement the gridview data
        /// </summary>
        /// <param name="tableElement"></param>
        private void CreateHtmlTableElement(TableElement tableElement, FileStream fileStream, ref bool application_doEvents)
        {
            // A base cell is still null when the internal overload is called without
            // RunExportCall. In that case it is created here, and its styles go on the table
            // element instead of into a document head.
            if (this.baseCellElement == null)
            {
                this.baseCellElement = Utils.BaseCell.InitializeBaseCell(this.radGridView);
                if (this.baseCellElement != null)
                {
                    this.AddStylesToHtmlElement(this.baseCellElement, tableElement);
                }
            }

            // Stays at 1 unless FitWidthSize is positive; a value of exactly 1 also keeps column
            // widths in their default unit.
            float fitWidthScaleFactor = 1f;

            List<GridViewColumn> gridExportViewColumns = new List<GridViewColumn>();
            GetAllColumns(this.radGridView.MasterTemplate, 0, ref gridExportViewColumns);

            // Worked example: column widths 100 and 200 with Scale 1 and FitWidthSize 600 give a
            // factor of 600 / 300 = 2, so the columns are written as 200 and 400 mm.
            if (this.fitWidthSize > 0)
            {
                int columnsWidth = 0;
                foreach (GridViewDataColumn gridColumn in gridExportViewColumns)
                {
                    columnsWidth += gridColumn.Width;
                }
                //fitWidthScaleFactor determines if the column widths are to be scaled depending on the table width(initially set by the user) 
                fitWidthScaleFactor = this.fitWidthSize / (columnsWidth * this.scale);
            }

            foreach (GridViewDataColumn gridColumn in gridExportViewColumns)
            {
                int columnWidth = gridColumn.Width;
                // The cast truncates toward zero. For example, width 150 with Scale 1.5 and factor
                // 1 gives 225.
                columnWidth = (int)(columnWidth * this.scale * fitWidthScaleFactor);
                ColumnElement htmlColumnElement;
                // Precedence: auto-size first, then the fit-width size in "mm", then the plain
                // scaled width.
                if (this.AutoSizeColumns)
                {
                    htmlColumnElement = new ColumnElement(true);
                }
                else if (fitWidthScaleFactor != 1)
                {
                    htmlColumnElement = new ColumnElement(columnWidth, "mm");
                }
                else
                {
                    htmlColumnElement = new ColumnElement(columnWidth);
                }
                tableElement.Columns.Add(htmlColumnElement);
                // With no stream, column elements are kept only in tableElement.Columns; with a
                // stream, they are also written at once.
                if (fileStream != null)
                {
                    FileWriteElement(fileStream, htmlColumnElement, 0);
                }
            }

            // Cached for CreateRowElement, GetSparkImage and the style helpers, which take
            // temporary elements from these providers and release them back.
            this.rowProvider = this.radGridView.TableElement.RowElementProvider;
            this.cellProvider = this.radGridView.TableElement.CellElementProvider;

            // Layout stays suspended while temporary row and cell elements are added to and
            // removed from TableElement, and it is resumed in the finally block.
            this.radGridView.TableElement.SuspendLayout();
            try
            {
                ExportGridTraverser traverser = new ExportGridTraverser(this.radGridView.MasterView);
                traverser.ProcessHierarchy = this.exportHierarchy;

                while (traverser.MoveNext())
                {

                    // Pumps pending window messages once per traversed row, but only for exports
                    // that were marshalled through Invoke.
                    if (this.application_doEvents)
                    {
                        Application.DoEvents();
                    }


                    GridViewRowInfo gridViewRowInfo = traverser.Current;

                    // The active child view is chosen while the traverser is on the hierarchy row
                    // itself; rows without child views are left as they are.
                    if (gridViewRowInfo is GridViewHierarchyRowInfo && ((GridViewHierarchyRowInfo)gridViewRowInfo).Views.Count > 0)
                    {
                        GridViewHierarchyRowInfo hierarchyRow = (GridViewHierarchyRowInfo)gridViewRowInfo;

                        switch (this.ChildViewExportMode)
                        {
                            case ChildViewExportMode.ExportFromFirst:
                                // ExportFromFirst always makes the first child view active.
                                hierarchyRow.ActiveView = hierarchyRow.Views[0];
                                break;
                            case ChildViewExportMode.ExportWithCallback:
                                // The event args start with the index of the currently active
                                // view, and the view at the handler's ActiveViewIndex becomes
                                // active.
                                ChildViewExportingEventArgs args = new ChildViewExportingEventArgs(
                                                hierarchyRow.Views.IndexOf(hierarchyRow.ActiveView), hierarchyRow);
                                this.OnChildViewExporting(args);
                                hierarchyRow.ActiveView = hierarchyRow.Views[args.ActiveViewIndex];
                                break;
                        }
                    }

                    // Header, data, hierarchy and group rows are always considered. Summary rows
                    // count only when summaries are exported at all, and any other row type is
                    // skipped.
                    if ((gridViewRowInfo is GridViewTableHeaderRowInfo) ||
                        (gridViewRowInfo is GridViewDataRowInfo) ||
                        (gridViewRowInfo is GridViewHierarchyRowInfo) ||
                        (gridViewRowInfo is GridViewGroupRowInfo) ||
                        ((gridViewRowInfo is GridViewSummaryRowInfo) &&
                                this.summariesExportOption != SummariesOption.DoNotExport))
                    {
                        if (gridViewRowInfo is GridViewSummaryRowInfo)
                        {
                            SystemRowPosition position = ((GridViewSummaryRowInfo)gridViewRowInfo).RowPosition;

                            // For example, with ExportOnlyBottom a summary row placed at the top
                            // is skipped, while one at the bottom goes on to be exported.
                            if (((this.summariesExportOption == SummariesOption.ExportOnlyBottom) &&
                                (position == SystemRowPosition.Top)) ||
                                ((this.summariesExportOption == SummariesOption.ExportOnlyTop) &&
                                (position == SystemRowPosition.Bottom)))
                                continue;
                        }

                        if (gridViewRowInfo.IsVisible || this.hiddenRowOption != HiddenOption.DoNotExport)
                        {
                            // When streaming, each row is written straight away and never added to
                            // tableElement.Rows; only the in-memory overload collects rows.
                            RowElement htmlRowElement = this.CreateRowElement(gridViewRowInfo);
                            if (fileStream != null)
                            {
                                FileWriteElement(fileStream, htmlRowElement, 0);
                            }
                            else
                            {
                                tableElement.Rows.Add(htmlRowElement);
                            }
                        }
                    }

                }
            }
            finally
            {
                // Runs even if a row fails, so a failed export does not leave later exports
                // pumping messages.
                application_doEvents = false;
                this.radGridView.TableElement.ResumeLayout(true);
            }
        }

        /// <summary>
        /// Collects the exportable columns of the master template, then recurses only into the
        /// first child template at each level. A column is taken only if it is visible or hidden
        /// columns are exported, and it is not grouped or grouped columns are shown. The counter
        /// also skips child columns whose Index is below the count already taken: if the master
        /// contributes 3 columns, the child's columns with Index 0 to 2 are ignored.
        /// </summary>
        private void GetAllColumns(GridViewTemplate template, int startFromColumnIndex, ref List<GridViewColumn> allColumnList)
        {
            int htmlColumnIndex = startFromColumnIndex;
            foreach (GridViewDataColumn gridViewDataColumn in template.Columns)
            {
                if (htmlColumnIndex <= gridViewDataColumn.Index)
                {
                    if (this.hiddenColumnOption != HiddenOption.DoNotExport ||
                        gridViewDataColumn.IsVisible)
                    {
                        if (template.ShowGroupedColumns || (gridViewDataColumn.IsGrouped == false))
                        {
                            htmlColumnIndex++;
                            allColumnList.Add(gridViewDataColumn);
                        }
                    }
                }
            }
            if (template.Templates.Count > 0)
            {
                this.GetAllColumns(template.Templates[0], htmlColumnIndex, ref allColumnList);
            }
        }

        /// <summary>
        /// In-memory variant: columns and rows are added to tableElement and nothing is written to
        /// a file.
        /// </summary>
        internal void CreateHtmlTableElement(TableElement tableElement, ref bool application_doEvents)
        {
            this.CreateHtmlTableElement(tableElement, null, ref application_doEvents);
        }

        /// <summary>
        /// returns the list of the visible summary rows in the view
        /// </summary>
        private void FindSummaryRows(out List<GridViewSummaryRowInfo> topSummaryList, out List<GridViewSummaryRowInfo> bottomSummaryList)
        {
            // Summary rows met before the first data row count as top and all later ones as
            // bottom. For example, the sequence summary, data, data, summary gives one top row and
            // one bottom row.
            topSummaryList = new List<GridViewSummaryRowInfo>();
            bottomSummaryList = new List<GridViewSummaryRowInfo>();
            GridTraverser gridTraverser = new GridTraverser(this.radGridView.MasterView);
            bool topRuns = true;

            foreach (GridViewRowInfo viewRowInfo in gridTraverser)
            {
                if (viewRowInfo is GridViewSummaryRowInfo)
                {
                    if (topRuns)
                        topSummaryList.Add(viewRowInfo as GridViewSummaryRowInfo);
                    else
                        bottomSummaryList.Add(viewRowInfo as GridViewSummaryRowInfo);
                }
                else
                {
                    if (viewRowInfo is GridViewDataRowInfo)
                        topRuns = false;
                }
            }
        }

        /// <summary>
        /// Adds a header row to the given html table element
        /// </summary>
        private void AddHeaderRow(TableElement htmlTableElement, FileStream fileStream)
        {
            // Builds the master view's table header row, adds it to the table and writes it to the
            // stream.
            RowElement htmlRowElement = AddHeaderRow(htmlTableElement);
            FileWriteElement(fileStream, htmlRowElement, 0);
        }

        /// <summary>
        /// Adds a header row to the given html table element
        /// </summary>
        private RowElement AddHeaderRow(TableElement htmlTableElement)
        {
            // The header row always comes from the master view, whatever the current child view
            // is.
            GridViewRowInfo gridViewRowInfo = this.radGridView.MasterView.TableHeaderRow;
            RowElement htmlRowElement = this.CreateRowElement(gridViewRowInfo);
            htmlTableElement.Rows.Add(htmlRowElement);
            return htmlRowElement;
        }

        /// <summary>
        /// converts the given GridViewRowInfo to HTML RowElement
        /// </summary>
        private RowElement CreateRowElement(GridViewRowInfo gridViewRowInfo)
        {
            // Builds one HTML row from a grid row: indent cells, optional height and alternating
            // color, hidden-row style, then either a single spanning group cell or one cell per
            // exported column.
            RowElement htmlRowElement = new RowElement();

            if (exportHierarchy)
            {
                // With hierarchy export, the row starts with as many empty cells as its indent.
                // For example, an indent of 2 puts two blank cells before the content.
                int rowExportIndent = Utils.GetRowExportIndent(gridViewRowInfo);

                for (int i = 0; i < rowExportIndent; i++)
                {
                    htmlRowElement.Cells.Add(new CellElement());
                }
            }

            Color cellAlternatingColor = Color.Empty;

            if (exportVisualSettings)
            {
                int rowHeight = (int)Utils.GetRowHeight(this.radGridView, this.rowProvider, this.cellProvider, gridViewRowInfo);

                SetHtmlRowElementHeight(htmlRowElement, rowHeight);

                // The alternating color is used only on odd rows of an ungrouped grid, and it is
                // kept in cellAlternatingColor for ApplyBaseCellFormatting.
                if (this.radGridView.EnableAlternatingRowColor &&
                    gridViewRowInfo.IsOdd &&
                    this.radGridView.Groups.Count == 0)
                {
                    cellAlternatingColor = this.radGridView.TableElement.AlternatingRowColor;
                    string bcolor = Utils.ColorToHex(cellAlternatingColor);
                    htmlRowElement.Styles.Add("background-color", bcolor);
                }
            }

            if (gridViewRowInfo.IsVisible == false && hiddenRowOption == HiddenOption.ExportAndHideHiddenCells)
            {
                htmlRowElement.Styles.Add("visibility", "collapse");
            }

            // A row without cells comes back with only its indent cells and row styles.
            if (gridViewRowInfo.Cells.Count == 0)
            {
                return htmlRowElement;
            }

            int gridRowIndex = 0;
            // The row index is looked up only when a cell formatting handler is attached;
            // otherwise the event args get 0.
            if (this.HTMLCellFormatting != null)
            {
                gridRowIndex = gridViewRowInfo.Index;
            }

            if (gridViewRowInfo is GridViewGroupRowInfo)
            {
                // A temporary group header element is attached to TableElement so its content cell
                // can work out the group text and styles, and it is released after the HTML cell
                // is built.
                GridGroupHeaderRowElement groupedRowElement = (GridGroupHeaderRowElement)this.rowProvider.CreateElement(gridViewRowInfo, null);
                groupedRowElement.InitializeRowView(this.radGridView.TableElement);
                this.radGridView.TableElement.Children.Add(groupedRowElement);
                groupedRowElement.Initialize(gridViewRowInfo);
                groupedRowElement.UpdateInfo();

                CellElement htmlCellElement = new CellElement();
                //Take only the visible columns into account.
                htmlCellElement.Colspan = gridViewRowInfo.Cells.Count - gridViewRowInfo.ViewTemplate.GroupDescriptors.Count;
                htmlCellElement.Value = groupedRowElement.ContentCell.Text;

                if (this.exportVisualSettings)
                {
                    StyleValuesCollection htmlCellStyle = this.CreateStyleValuesCollection(groupedRowElement.ContentCell);
                    htmlCellElement.SetStyles(htmlCellStyle);
                }
                // The group cell is reported to handlers as column 0 with the row's first cell and
                // the group text as value.
                HTMLCellFormattingEventArgs args = new HTMLCellFormattingEventArgs(gridRowIndex, 0,
                    gridViewRowInfo.GetType(), gridViewRowInfo.Cells[0], htmlCellElement,
                        groupedRowElement.ContentCell.Text);

                this.OnHTMLCellFormatting(args);
                this.EscapeSpecialChars(htmlCellElement);

                htmlRowElement.Cells.Add(htmlCellElement);
                Utils.ReleaseRowElement(this.radGridView, this.rowProvider, groupedRowElement);
            }
            else
            {
                List<GridCellElement> radElementList = new List<GridCellElement>();
                GridRowElement gridRowElement = null;

                // One temporary cell element is created for each column of the row's view
                // template. radElementList is then indexed by cell index, which relies on the
                // row's cells being in the same order as the template columns.
                if (this.exportVisualSettings)
                {
                    gridRowElement = (GridRowElement)this.rowProvider.GetElement(gridViewRowInfo, null);
                    gridRowElement.InitializeRowView(this.radGridView.TableElement);
                    this.radGridView.TableElement.Children.Add(gridRowElement);
                    gridRowElement.Initialize(gridViewRowInfo);
                    gridRowElement.SuspendLayout();

                    for (int i = 0; i < gridRowElement.RowInfo.Cells.Count; i++)
                    {
                        GridCellElement currentGridCellElement =
                            (GridCellElement)this.cellProvider.GetElement(gridRowElement.RowInfo.ViewTemplate.Columns[i], gridRowElement);

                        currentGridCellElement.Initialize(gridRowElement.RowInfo.ViewTemplate.Columns[i], gridRowElement);
                        gridRowElement.Children.Add(currentGridCellElement);
                        radElementList.Add(currentGridCellElement);
                    }
                }

                for (int htmlCellIndex = 0; htmlCellIndex < gridViewRowInfo.Cells.Count; htmlCellIndex++)
                {
                    // Hidden columns that are not exported, and grouped columns while
                    // ShowGroupedColumns is off, are skipped. Their temporary visual cell is still
                    // released so it goes back to the provider.
                    if ((gridViewRowInfo.Cells[htmlCellIndex].ColumnInfo.IsVisible == false &&
                        hiddenColumnOption == HiddenOption.DoNotExport) ||
                        (gridViewRowInfo.Cells[htmlCellIndex].ColumnInfo.IsGrouped &&
                        gridViewRowInfo.ViewTemplate.ShowGroupedColumns == false))
                    {
                        if (this.exportVisualSettings == true)
                        {
                            Utils.ReleaseCellElement(this.cellProvider, gridRowElement, radElementList[htmlCellIndex]);
                        }

                        continue;
                    }

                    CellElement htmlCellElement = CreateCellElement(gridViewRowInfo.Cells[htmlCellIndex]);

                    if (this.exportVisualSettings)
                    {
                        StyleValuesCollection htmlCellStyle = this.CreateStyleValuesCollection(radElementList[htmlCellIndex]);

                        // A style pair is left off the cell when the row already has the same
                        // value for that key, or, when the row lacks the key, when the base "tr"
                        // style has the same value. For example, base color #000000 leaves out a
                        // cell color #000000 but keeps #FF0000.
                        if (!htmlCellStyle.Equals(this.baseStyleCollection))
                        {
                            foreach (DictionaryEntry pair in htmlCellStyle)
                            {
                                bool addStyle = true;

                                if (htmlRowElement.Styles.Contains((string)pair.Key))
                                {
                                    if (htmlRowElement.Styles[(string)pair.Key] == (string)pair.Value)
                                    {
                                        addStyle = false;
                                    }
                                }
                                else if (this.baseStyleCollection != null)
                                {
                                    if (this.baseStyleCollection.Contains((string)pair.Key))
                                    {
                                        if (this.baseStyleCollection[(string)pair.Key] == (string)pair.Value)
                                        {
                                            addStyle = false;
                                        }
                                    }
                                }

                                if (addStyle)
                                {
                                    ((IDictionary)htmlCellElement.Styles).Add(pair.Key, pair.Value);
                                }
                            }
                        }

                        // The alignment is taken from the visual cell before that cell is released
                        // on the next line.
                        htmlCellElement.Alignment = radElementList[htmlCellIndex].TextAlignment;

                        Utils.ReleaseCellElement(this.cellProvider, gridRowElement, radElementList[htmlCellIndex]);
                    }

                    if (gridViewRowInfo.Cells[htmlCellIndex].ColumnInfo.IsVisible == false && hiddenColumnOption == HiddenOption.ExportAndHideHiddenCells)
                    {
                        htmlCellElement.Styles.Add("visibility", "collapse");
                    }

                    // Handlers get the raw cell value and the HTML cell already styled, so they
                    // can change either before escaping.
                    HTMLCellFormattingEventArgs args =
                    new HTMLCellFormattingEventArgs(gridRowIndex, htmlCellIndex, gridViewRowInfo.GetType(), gridViewRowInfo.Cells[htmlCellIndex], htmlCellElement,
                                                    gridViewRowInfo.Cells[htmlCellIndex].Value);
                    this.OnHTMLCellFormatting(args);

                    // A handler that cancels conditional formatting on a data row replaces the
                    // cell's styles with the base cell styles and the row's alternating color;
                    // this applies only when visual settings are exported.
                    if (args.CancelConditionalFormatting &&
                        this.exportVisualSettings &&
                        gridViewRowInfo is GridViewDataRowInfo)
                    {
                        this.ApplyBaseCellFormatting(htmlCellIndex, htmlCellElement, cellAlternatingColor);
                    }

                    // Escaping runs after the handler, so values a handler sets are escaped as
                    // well.
                    this.EscapeSpecialChars(htmlCellElement);

                    htmlRowElement.Cells.Add(htmlCellElement);
                }

                if (this.exportVisualSettings)
                {
                    Utils.ReleaseRowElement(this.radGridView, this.rowProvider, gridRowElement);
                }
            }

            return htmlRowElement;
        }

        /// <summary>
        /// Virtual so a subclass can change how cell text is escaped; by default the CellElement
        /// helper does the escaping.
        /// </summary>
        protected virtual void EscapeSpecialChars(CellElement htmlCellElement)
        {
            CellElement.EscapeSpecialHTMLChars(htmlCellElement);
        }

        /// <summary>
        /// The height is written only when both the height and Scale are positive. For example, 22
        /// with Scale 1.5 gives "33px", truncated to an integer.
        /// </summary>
        private void SetHtmlRowElementHeight(RowElement htmlRowElement, int height)
        {
            if (height > 0 && this.scale > 0)
            {
                htmlRowElement.Styles.Add("height", string.Format("{0}px", (int)(height * this.scale)));
            }
        }

        /// <summary>
        /// Returns null for a column that is not a sparkline column, or when the cell value is not
        /// a double array. Otherwise it fills the shared series with the values, raises the
        /// column's exporting event, and renders a PNG at column width by row height.
        /// </summary>
        private Image GetSparkImage(GridViewRowInfo gridViewRowInfo, GridViewColumn column)
        {
            Image image = null;

            GridViewSparklineColumn sparklineColumn = column as GridViewSparklineColumn;
            if (sparklineColumn == null)
            {
                return image;
            }

            if (sparkline == null)
            {
                sparkline = new RadSparklineElement();
            }

            if (series == null)
            {
                series = GridViewSparklineColumn.CreateSparkSeries(sparklineColumn.SeriesType);
            }

            SparkLineSeries sparkSeries = series as SparkLineSeries;
            if (sparkSeries != null)
            {
                sparkSeries.ShowMarkers = sparklineColumn.ShowMarkers;
            }

            series.ShowHighPointIndicator = sparklineColumn.ShowHighPointIndicator;
            series.ShowLowPointIndicator = sparklineColumn.ShowLowPointIndicator;
            series.ShowFirstPointIndicator = sparklineColumn.ShowFirstPointIndicator;
            series.ShowLastPointIndicator = sparklineColumn.ShowLastPointIndicator;
            series.ShowNegativePointIndicators = sparklineColumn.ShowNegativePointIndicators;

            if (series.View != null)
            {
                series.View.ShowToolTip = sparklineColumn.ShowTooltip;
            }

            if (sparkline.Parent == null)
            {
                this.radGridView.TableElement.Children.Add(sparkline);
            }

            // The points are cleared before the null check, so values from the previous row never
            // carry over to a row without data.
            series.DataPoints.Clear();
            double[] vals = gridViewRowInfo.Cells[sparklineColumn.Index].Value as double[];
            if (vals == null)
            {
                return image;
            }

            foreach (double val in vals)
            {
                series.DataPoints.Add(new double[] { val });
            }

            if (sparkline.Series == null)
            {
                sparkline.Series = series;
            }

            // Column subscribers can adjust the sparkline element for this row before it is
            // rendered.
            SparklineElementExportingEventArgs eventArgs = new SparklineElementExportingEventArgs(gridViewRowInfo, sparkline);
            sparklineColumn.RaiseOnSparklineElementExporting(this, eventArgs);

            using (MemoryStream stream = new MemoryStream())
            {
                int rowHeight = (int)Utils.GetRowHeight(this.radGridView, this.rowProvider, this.cellProvider, gridViewRowInfo);
                sparkline.ExportToImage(stream, new Size(sparklineColumn.Width, rowHeight), ImageFormat.Png);
                image = Image.FromStream(stream);
            }

            return image;
        }

        /// <summary>
        /// Applies every conditional formatting object of the master column at colIndex that
        /// evaluates true for the row. Row-level colors and alignment go on the row, and the
        /// alignment of cells already in the row is reset. Cell colors and alignment go on the
        /// given cell. Returns true if any matching object set a row alignment other than
        /// MiddleLeft.
        /// </summary>
        private bool ApplyConditionalFormat(GridViewRowInfo gridViewRowInfo, int colIndex, ref RowElement htmlRowElement, ref CellElement htmlCellElement)
        {
            bool containsAlignmentInfo = false;

            foreach (BaseFormattingObject item in this.radGridView.Columns[colIndex].ConditionalFormattingObjectList)
            {
                if (item.Evaluate(gridViewRowInfo, this.radGridView.Columns[colIndex]))
                {
                    if (item.ApplyToRow)
                    {
                        // Colors that are Transparent or Empty are not written, so the row keeps
                        // its existing color.
                        if (item.RowForeColor != Color.Transparent)
                        {
                            if (!item.RowForeColor.IsEmpty)
                            {
                                htmlRowElement.Styles.Add("color", Utils.ColorToHex(item.RowForeColor));
                            }
                        }
                        if (item.RowBackColor != Color.Transparent)
                        {
                            if (!item.RowBackColor.IsEmpty)
                            {
                                htmlRowElement.Styles.Add("background-color", Utils.ColorToHex(item.RowBackColor));
                            }
                        }
                        if (item.RowTextAlignment != ContentAlignment.MiddleLeft)
                        {
                            htmlRowElement.AlwaysApplyAlign = true;
                            htmlRowElement.Alignment = item.RowTextAlignment;
                            containsAlignmentInfo = true;
                        }
                        //Suppress the cellAlignment settings for this row's cells since they overwrite the row alignment.
                        foreach (CellElement cell in htmlRowElement.Cells)
                        {
                            cell.AlwaysApplyAlign = false;
                            cell.Alignment = ContentAlignment.MiddleLeft;
                        }
                    }
                    // Without a usable cell fore color, the base cell's fore color is written, so
                    // every matching object sets some color on the cell.
                    if (!item.CellForeColor.IsEmpty &&
                        item.CellForeColor != Color.Transparent)
                    {
                        htmlCellElement.Styles.Add("color", Utils.ColorToHex(item.CellForeColor));
                    }
                    else
                    {
                        htmlCellElement.Styles.Add("color", Utils.ColorToHex(this.baseCellElement.ForeColor));
                    }

                    if (!item.CellBackColor.IsEmpty &&
                        item.CellBackColor != Color.Transparent)
                    {
                        htmlCellElement.Styles.Add("background-color", Utils.ColorToHex(item.CellBackColor));
                    }

                    htmlCellElement.AlwaysApplyAlign = true;
                    htmlCellElement.Alignment = item.TextAlignment;
                }
            }

            return containsAlignmentInfo;
        }

        /// <summary>
        /// Replaces every style on the cell with the base cell's styles. An alternating color, when
        /// present, overrides the background, and the alignment comes from the master column at the
        /// same index.
        /// </summary>
        private void ApplyBaseCellFormatting(int gridColumnIndex, CellElement htmlCellElement,
            Color alternatingColor)
        {
            htmlCellElement.Styles.Clear();
            StyleValuesCollection htmlBaseCellStyle = this.CreateStyleValuesCollection(this.baseCellElement);
            htmlCellElement.SetStyles(htmlBaseCellStyle);
            if (alternatingColor != Color.Empty)
            {
                htmlCellElement.Styles["background-color"] = Utils.ColorToHex(alternatingColor);
            }

            htmlCellElement.AlwaysApplyAlign = false;
            htmlCellElement.Alignment = this.radGridView.Columns[gridColumnIndex].TextAlignment;
        }
        private void AddSummaryRows(GridViewSummaryRowInfo[] gridSummaryRows, FileStream fileStream, TableElement htmlTableElement)
        {
            // Nothing is added when the grid has any group descriptors; otherwise each summary row
            // is added to the table and, when a stream is given, written too.
            if (radGridView.Groups.Count > 0)
                return;
            foreach (GridViewSummaryRowInfo gridSummaryRow in gridSummaryRows)
            {
                RowElement htmlSummaryRow = CreateRowElement(gridSummaryRow);
                htmlTableElement.Rows.Add(htmlSummaryRow);
                if (fileStream != null)
                {
                    FileWriteElement(fileStream, htmlSummaryRow, 0);
                }
            }
        }

        /// <summary>
        /// The alignment is copied only to cell and row elements, while the style collection goes
        /// on any element.
        /// </summary>
        private void AddStylesToHtmlElement(LightVisualElement gridVisualElement, IElement htmlElement)
        {
            if (htmlElement is CellElement)
            {
                ((CellElement)htmlElement).Alignment = gridVisualElement.TextAlignment;
            }
            else if (htmlElement is RowElement)
            {
                ((RowElement)htmlElement).Alignment = gridVisualElement.TextAlignment;
            }

            StyleValuesCollection htmlCellStyle = CreateStyleValuesCollection(gridVisualElement);
            htmlElement.SetStyles(htmlCellStyle);
        }

        /// <summary>
        /// Uses the realized header cell for the column when there is one. Otherwise the nearest
        /// realized neighbour cell is used, and if that is not a GridCellElement, the styles come
        /// from the table element itself.
        /// </summary>
        private void AddStylesToHtmlHeaderElement(GridViewTableHeaderRowInfo gridViewRowInfo, int cellIndex, IElement htmlElement)
        {
            GridCellElement gridCellElement
                = (GridCellElement)this.radGridView.TableElement.GetCellElement(gridViewRowInfo, this.radGridView.Columns[cellIndex]);
            if (gridCellElement != null)
            {
                this.AddStylesToHtmlElement(gridCellElement, htmlElement);
            }
            else
            {
                // Columns with no realized element add null entries, which
                // SearchForNeighbourElement steps over while it searches.
                List<RadElement> radElementList = new List<RadElement>();
                for (int i = 0; i < gridViewRowInfo.Cells.Count; i++)
                {
                    gridCellElement = (GridCellElement)this.radGridView.TableElement.GetCellElement(gridViewRowInfo, this.radGridView.Columns[i]);
                    radElementList.Add(gridCellElement);
                }

                GridCellElement neighbourElement = SearchForNeighbourElement(radElementList, cellIndex) as GridCellElement;
                if (neighbourElement != null)
                {
                    this.AddStylesToHtmlElement(neighbourElement, htmlElement);
                }
                else
                {
                    this.AddStylesToHtmlElement(this.radGridView.TableElement, htmlElement);
                }
            }
        }

        /// <summary>
        /// Builds a temporary row element and a single cell element for colIndex only to read its
        /// style values. Both are released before returning, and layout is resumed in the finally
        /// block.
        /// </summary>
        private StyleValuesCollection CreateStyleValuesCollection(GridViewRowInfo gridRowInfo, int colIndex)
        {
            RowElementProvider rowEP = this.radGridView.TableElement.RowElementProvider;
            CellElementProvider cellEP = this.radGridView.TableElement.CellElementProvider;

            this.radGridView.TableElement.SuspendLayout();
            try
            {
                GridRowElement gridRowElement = (GridRowElement)rowEP.GetElement(gridRowInfo, null);
                gridRowElement.InitializeRowView(this.radGridView.TableElement);
                this.radGridView.TableElement.Children.Add(gridRowElement);
                gridRowElement.Initialize(gridRowInfo);
                gridRowElement.SuspendLayout();

                GridCellElement gridCellElementText
                            = (GridCellElement)cellEP.GetElement(gridRowInfo.ViewTemplate.Columns[colIndex], gridRowElement);
                gridCellElementText.Initialize(gridRowInfo.ViewTemplate.Columns[colIndex], gridRowElement);

                gridRowElement.Children.Add(gridCellElementText);
                StyleValuesCollection htmlCellStyle = this.CreateStyleValuesCollection(gridCellElementText);

                Utils.ReleaseCellElement(this.cellProvider, gridRowElement, gridCellElementText);
                Utils.ReleaseRowElement(this.radGridView, this.rowProvider, gridRowElement);
                return htmlCellStyle;
            }
            finally
            {
                this.radGridView.TableElement.ResumeLayout(true);
            }
        }

        /// <summary>
        /// Always writes color, font-size, font-family and background-color; font-weight and
        /// font-style are added only for bold or italic fonts.
        /// </summary>
        private StyleValuesCollection CreateStyleValuesCollection(LightVisualElement gridVisualElement)                
        {
            StyleValuesCollection htmlStyleCollection = new StyleValuesCollection();
            
            Font cellFont = this.font == null ? gridVisualElement.Font : this.font;
            htmlStyleCollection.Add("color", Utils.ColorToHex(gridVisualElement.ForeColor));

            float fontSize = cellFont.Size;
            // The size is scaled and formatted with the invariant culture so the decimal separator
            // is a dot. For example, 9 with Scale 1.25 gives "11.25pt".
            htmlStyleCollection.Add("font-size", string.Format("{0}pt", Convert.ToString(fontSize * this.scale, CultureInfo.InvariantCulture)));

            if (cellFont.Bold)
            {
                htmlStyleCollection.Add("font-weight", "bold");
            }

            if (cellFont.Italic)
            {
                htmlStyleCollection.Add("font-style", "italic");
            }

            htmlStyleCollection.Add("font-family", cellFont.Name);
            htmlStyleCollection.Add("background-color", Utils.ColorToHex(Utils.GetBackColor(gridVisualElement)));

            return htmlStyleCollection;
        }

        /// <summary>
        /// Kept in a field so CreateRowElement can leave out cell styles that match, and registered
        /// under the "tr" selector in the document head.
        /// </summary>
        private void AddBaseStylesToHtmlDocument(HtmlExportElement htmlDocument)
        {
            this.baseStyleCollection = this.CreateStyleValuesCollection(this.baseCellElement);
            htmlDocument.BaseStyles.StyleValues.Add("tr", this.baseStyleCollection);
        }

        /// <summary>
        /// Finds the nearest non-null element, not counting the one at index itself. A negative
        /// index throws. A one-element list returns that element. An index past the end returns the
        /// last element. Otherwise, at each distance it tries the element on the left first, then
        /// the one on the right. For example, with [A, null, null, D] and index 2, distance 1 gives
        /// null on the left and D on the right.
        /// </summary>
        private RadElement SearchForNeighbourElement(List<RadElement> radElementList, int index)
        {
            if (index < 0)
            {
                throw new ArgumentException("Index cannot be negative!");
            }

            RadElement foundElement = null;
            int i = 1;

            if (radElementList.Count == 1)
            {
                foundElement = radElementList[0];
            }
            else if (index >= radElementList.Count)
            {
                foundElement = radElementList[radElementList.Count - 1];
            }
            else
            {
                do
                {
                    if (index - i >= 0 && index - i < radElementList.Count)
                    {
                        foundElement = radElementList[index - i];
                    }

                    if (foundElement == null)
                    {
                        if (index + i < radElementList.Count)
                        {
                            foundElement = radElementList[index + i];
                        }
                    }

                    i++;
                } while (foundElement == null && i <= radElementList.Count);
            }

            // Throws when the search finds only nulls. An empty list makes the last-element lookup
            // throw before it gets here.
            if (foundElement == null)
            {
                throw new InvalidOperationException("Could not find neighbour element!");
            }

            return foundElement;
        }

        /// <summary>
        /// Renders the element to text, removes cutLastSymbols characters from its end, encodes the
        /// rest with Encoding and writes it at the stream's current position. A cut longer than the
        /// text makes ToString throw.
        /// </summary>
        private void FileWriteElement(FileStream fileStream, ElementBase htmlElement, int cutLastSymbols)
        {
            StringBuilder htmlElementStringBuilder = new StringBuilder();
            htmlElement.Render(htmlElementStringBuilder);
            string htmlElementString = htmlElementStringBuilder.ToString(0, htmlElementStringBuilder.Length - cutLastSymbols);

            byte[] sbytes = GetBytes(htmlElementString);
            fileStream.Write(sbytes, 0, sbytes.Length);
        }

        /// <summary>
        /// Writes the fixed closing markup in the configured encoding; it has to be the last write
        /// before the stream is disposed.
        /// </summary>
        private void FinishHTMLFile(FileStream fileStream, HtmlExportElement htmlElement)
        {
            byte[] wordEnd = GetBytes("</table></body></html>");
            fileStream.Write(wordEnd, 0, wordEnd.Length);
        }

        /// <summary>
        /// Uses the Encoding property, so changing that property between exports changes the bytes
        /// written.
        /// </summary>
        private byte[] GetBytes(string s)
        {
            return Encoding.GetBytes(s);
        }
    }
}
