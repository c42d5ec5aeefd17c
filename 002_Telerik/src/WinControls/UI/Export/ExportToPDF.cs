namespace Telerik.WinControls.UI.Export
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Reflection;
    using System.Security;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using System.Xml;
    using System.Xml.Xsl;

    using Telerik.Apoc;
    using Telerik.Apoc.Render.Pdf;
    using Telerik.WinControls.Analytics;
    using Telerik.WinControls.Export;
    using Telerik.WinControls.UI.Export.HTML;
    using TelerikData.GridExport;

    /// <summary>
    /// Exports the content of a RadGridView to a PDF file.
    /// The grid is first rendered to XHTML, which is then transformed with XSL into
    /// XSL-FO and rendered to PDF.
    /// </summary>
    public class ExportToPDF : IExportGridTo
    {
        private string fileExtension = "pdf";

        /// <summary>
        /// Delegate used for calling RunExportCall from another thread
        /// </summary>
        /// <param name="fileName"></param>
        private delegate void RunExportCallback(string fileName);

        #region Fields

        RadGridView radGridView;

        private bool exportVisualSettings;
        private bool exportHierarchy;
        private SummariesOption summariesExportOption;
        private PagingExportOption pagingExportOption;
        private HiddenOption hiddenColumnOption = HiddenOption.DoNotExport;
        private HiddenOption hiddenRowOption = HiddenOption.DoNotExport;
        private ChildViewExportMode childViewExportMode;
        private string pageTitle = string.Empty;
        private int borderThickness;
        private Encoding encoding;
        private Font font = null;
        /// <summary>
        /// The initial measuring scale is passed straight to the HTML helper. 1.0 means unscaled.
        /// </summary>
        private float scale = 1.0f;
        private bool fitToPage = true;
        private ExportSettings.PDF pdfExportSettings = null;

        #endregion Fields

        #region Properties
        /// <summary>
        /// When true, the child hierarchy of the grid is exported. Default is false.
        /// </summary>
        public bool ExportHierarchy
        {
            set
            {
                this.exportHierarchy = value;
            }
        }

        /// <summary>
        /// Indicates whether the RadGridView should fit result document by its width
        /// If true the correct scale and zoom will be calculated automatically.
        /// </summary>
        public bool FitToPageWidth
        {
            set
            {
                this.fitToPage = value;
            }
        }

        public ExportSettings.PDF PdfExportSettings
        {
            get
            {
                // The settings are created lazily on the first read, so reading this property is
                // enough to make later exports use default page settings.
                if (this.pdfExportSettings == null)
                {
                    this.pdfExportSettings = new ExportSettings.PDF();
                }
                return this.pdfExportSettings;
            }
            set
            {
                this.pdfExportSettings = value;
            }
        }

        /// <summary>
        /// Sets the setting whether to export the summary rows or not.
        /// </summary>
        public SummariesOption SummariesExportOption
        {
            set
            {
                this.summariesExportOption = value;
            }
        }

        /// <summary>
        /// Sets the setting whether to export the hidden columns or not.
        /// </summary>
        public HiddenOption HiddenColumnOption
        {
            set
            {
                this.hiddenColumnOption = value;
            }
        }

        /// <summary>
        /// Sets the setting whether to export the hidden rows or not.
        /// </summary>
        public HiddenOption HiddenRowOption
        {
            set
            {
                this.hiddenRowOption = value;
            }
        }

        /// <summary>
        /// Sets the setting whether to export only the current page
        /// or all the data into one page in the export file.
        /// </summary>
        public PagingExportOption PagingExportOption
        {
            set
            {
                this.pagingExportOption = value;
            }
        }

        /// <summary>
        /// Gets or sets the setting whether to export the content of the child views.
        /// This setting is valid if child views are enabled and exported.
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

        /// <summary>
        /// Sets the RadGridView component that is to be exported.
        /// </summary>
        public RadGridView RadGridViewToExport
        {
            set
            {
                this.radGridView = value;
            }
        }

        /// <summary>
        /// Sets the file extension that is to be used with the
        /// PDF file. Default is pdf.
        /// </summary>
        public string FileExtension
        {
            set
            {
                this.fileExtension = value;
            }
        }

        /// <summary>
        /// Sets the title to be used for the rendered page.
        /// </summary>
        public string PageTitle
        {
            set
            {
                this.pageTitle = value;
            }
        }

        /// <summary>
        /// Sets the setting whether to export the visual settings or not.
        /// If set to false the cell content is rendered as text enclosed in font tag.
        /// If true, the actual cell element is rendered.
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        public bool ExportVisualSettings
        {
            set
            {
                this.exportVisualSettings = value;
            }
        }

        /// <summary>
        /// Sets the table element border thickness.
        /// </summary>
        public int TableBorderThickness
        {
            set
            {
                this.borderThickness = value;
            }
        }

        /// <summary>
        /// Initial scale which will be used to measure cell and table content
        /// will be got from this property.
        /// </summary>
        public float Scale
        {
            set
            {
                this.scale = value;
            }
        }

        /// <summary>
        /// Sets the font to be assigned to the final file.
        /// </summary>
        /// <remarks>If this field is null - the default one will be selected.</remarks>
        public Font Font
        {
            set
            {
                this.font = value;
            }
        }

        /// <summary>
        /// Indicates what encoding will be used for saving a file
        /// </summary>
        /// <remarks>Don't set this property if you don't want to use BOM marks in side of document</remarks>
        public Encoding Encoding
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

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor. Takes the RadGridView component to be exported.
        /// </summary>
        /// <param name="gridToExport">The RadGridView component to be exported.</param>
        public ExportToPDF(RadGridView gridToExport)
        {
            this.radGridView = gridToExport;
        }

        #endregion

        #region Export Logic

        /// <summary>
        /// Raised before exporting data from child view - template.
        /// </summary>
        public event ChildViewExportingEventHandler ChildViewExporting;

        /// <summary>
        /// The event is re-raised with this exporter as the sender, so handlers see the PDF
        /// exporter and not the internal HTML helper.
        /// </summary>
        private void exportHelper_ChildViewExporting(object sender, ChildViewExportingEventArgs e)
        {
            if (this.ChildViewExporting != null)
            {
                this.ChildViewExporting(this, e);
            }
        }

        /// <summary>
        /// Raised in order to format the exported elements.
        /// </summary>
        public event HTMLCellFormattingEventHandler HTMLCellFormatting;

        /// <summary>
        /// Unlike the child-view event, the original sender from the HTML helper is passed through.
        /// </summary>
        private void exportHelper_HTMLCellFormatting(object sender, HTMLCellFormattingEventArgs e)
        {
            if (this.HTMLCellFormatting != null)
            {
                this.HTMLCellFormatting(sender, e);
            }
        }

        bool application_doEvents = false;

        /// <summary>
        /// Runs the actual data rendering into the file provided. The file
        /// can exist or not. If it does it is overriden. The extension of the
        /// file is replaced with the configured file extension.
        /// </summary>
        /// <param name="fileName">A path to the file that is to be rendered.</param>
        public void RunExport(string fileName)
        {
            //if RadGridView is Invoking we are calling export from another thread
            //DoEvents has to be called regularly in order to respond on user interactions
            //for example moving the Window while export is running
            if (this.radGridView.InvokeRequired)
            {
                // This field stays true after a cross-thread call, so later same-thread exports on
                // this instance also pump messages.
                this.application_doEvents = true;
                //Call this method on UI thread
                this.radGridView.Invoke(new RunExportCallback(RunExportCall), fileName);
            }
            else
            {
                this.RunExportCall(fileName);
            }
        }

        public void RunExportCall(string fileName)
        {
            // suspend validation events - prevent user's code from invoking
            // last minute event, that may change the grid
            EventDispatcher dispatcher = this.radGridView.MasterTemplate.EventDispatcher;

            // These are suspended before the current row is cleared and before paging is changed,
            // so that neither change raises validation or selection events that user code could
            // use to change the grid mid-export.
            dispatcher.SuspendEvent(EventDispatcher.CellValidating);
            dispatcher.SuspendEvent(EventDispatcher.CellValidated);
            dispatcher.SuspendEvent(EventDispatcher.RowValidating);
            dispatcher.SuspendEvent(EventDispatcher.RowValidated);
            dispatcher.SuspendEvent(EventDispatcher.SelectionChanging);
            dispatcher.SuspendEvent(EventDispatcher.SelectionChanged);

            GridViewRowInfo row = this.radGridView.CurrentRow;
            int vscroll = this.radGridView.TableElement.VScrollBar.Value;
            int hscroll = this.radGridView.TableElement.HScrollBar.Value;

            bool existingPagingEnabled = this.radGridView.EnablePaging;
            int existingPagingPageIndex = this.radGridView.MasterTemplate.PageIndex;

            // Clearing the current row keeps the current-row highlight out of the rendered cells,
            // and stopping layout avoids repaints while the grid is walked. Both are undone in the
            // finally block.
            this.radGridView.CurrentRow = null;
            this.radGridView.TableElement.SuspendLayout();

            // With AllPages, paging is switched off so that every row is rendered. With
            // CurrentPage, paging stays on and only the visible page is exported.
            if (this.radGridView.EnablePaging && this.pagingExportOption == PagingExportOption.AllPages)
            {
                this.radGridView.EnablePaging = false;
            }

            try
            {
                // The extension is always swapped for the configured one. For example,
                // "C:\out\report.xlsx" with the default extension becomes "C:\out\report.pdf". A
                // bare name such as "report" stays in the current directory.
                fileName = Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName) + "." + this.fileExtension);

                TableElement htmlTableElement = new TableElement();

                htmlTableElement.Styles.Add("vertical-align", "middle");
                htmlTableElement.BorderThickness = this.borderThickness;

                ExportToHTML exportHelper = new ExportToHTML(this.radGridView);
                exportHelper.ExportHierarchy = this.exportHierarchy;
                exportHelper.ExportVisualSettings = this.exportVisualSettings;
                exportHelper.SummariesExportOption = this.summariesExportOption;
                exportHelper.HiddenColumnOption = this.hiddenColumnOption;
                exportHelper.HiddenRowOption = this.hiddenRowOption;
                exportHelper.Scale = this.scale;
                exportHelper.Font = this.font;
                exportHelper.Encoding = this.encoding;
                exportHelper.ChildViewExportMode = this.childViewExportMode;
                // Images are always left out of PDF output, whatever the visual settings.
                exportHelper.ExportImages = false; //in order to make images work, it requires additional work around the image generation

                if (this.fitToPage)
                {
                    // The available width is the page width minus the left and right margins, in
                    // the same units as those settings. For example, 210 - 20 - 20 = 170. This
                    // reads through the property, which creates default settings when none were
                    // assigned.
                    exportHelper.FitWidthSize = this.PdfExportSettings.PageWidth - this.PdfExportSettings.PageLeftMargin - this.PdfExportSettings.PageRightMargin;
                }

                exportHelper.ChildViewExporting += new ChildViewExportingEventHandler(exportHelper_ChildViewExporting);
                exportHelper.HTMLCellFormatting += new HTMLCellFormattingEventHandler(exportHelper_HTMLCellFormatting);

                // The doEvents flag is passed by reference and is true only when RunExport came
                // from a non-UI thread, which lets the HTML builder pump messages during long
                // exports.
                exportHelper.CreateHtmlTableElement(htmlTableElement, ref application_doEvents);

                // FileMode.Create overwrites an existing file. If rendering throws, a partially
                // written file is left behind.
                using (Stream outputStream = new FileStream(fileName, FileMode.Create))
                {
                    TableViewExporter exporter = new TableViewExporter();
                    // The raw field is passed here and not the property, so when fitToPage is
                    // false and no settings were ever read, null goes through. The transform and
                    // the options setup then leave the page size and the metadata at their
                    // defaults.
                    exporter.PdfExportRender(this.pageTitle, htmlTableElement, outputStream, this.pdfExportSettings);

                    // Tracking runs only after rendering succeeded, and it runs before the stream
                    // is closed.
                    ControlTraceMonitor.TrackAtomicFeature(this.radGridView, "Export", fileName);
                }
            }
            finally
            {
                this.radGridView.TableElement.ResumeLayout(true, true);
                try
                {
                    // Restoring a row that is no longer valid may throw NullReferenceException.
                    // That is ignored so the remaining state still gets restored.
                    this.radGridView.CurrentRow = row;
                }
                catch (NullReferenceException)
                {

                }

                // Paging is turned back on only if this method turned it off. Moving to the saved
                // index is needed in both cases because toggling paging or exporting can change
                // the current page.
                if (existingPagingEnabled)
                {
                    if (this.pagingExportOption == PagingExportOption.AllPages)
                    {
                        this.radGridView.EnablePaging = true;
                    }

                    this.radGridView.MasterTemplate.MoveToPage(existingPagingPageIndex);
                }

                this.radGridView.TableElement.VScrollBar.Value = vscroll;
                this.radGridView.TableElement.HScrollBar.Value = hscroll;

                // Resumes exactly the events suspended at the start, so the two lists must be kept
                // in step.
                dispatcher.ResumeEvent(EventDispatcher.CellValidating);
                dispatcher.ResumeEvent(EventDispatcher.CellValidated);
                dispatcher.ResumeEvent(EventDispatcher.RowValidating);
                dispatcher.ResumeEvent(EventDispatcher.RowValidated);
                dispatcher.ResumeEvent(EventDispatcher.SelectionChanging);
                dispatcher.ResumeEvent(EventDispatcher.SelectionChanged);

            }
        }

        #endregion
    }

    /// <summary>
    /// Core PDF exporter for Grid
    /// </summary>
    internal class TableViewExporter
    {
        #region PDF render
        /// <summary>
        /// Prepares and runs XHTML to PDF converter
        /// </summary>
        /// <param name="pageTitle">Page title</param>
        /// <param name="htmlTableElement">XHTML content</param>
        /// <param name="outputStream">Stream to be written to</param>
        /// <param name="pdfExportSettings">PDF Exporting Settings</param>
        public void PdfExportRender(string pageTitle, TableElement htmlTableElement, Stream outputStream, ExportSettings.PDF pdfExportSettings)
        {
            // Xsl-fo does not use font-family:Microsoft Sans Serif
            // so we remove it in advance
            if (htmlTableElement.Styles.Contains("font-family"))
            {
                // Only this exact family is removed; any other font-family is passed through to
                // the FO output.
                if (htmlTableElement.Styles["font-family"] == "Microsoft Sans Serif")
                {
                    htmlTableElement.Styles.Remove("font-family");
                }
            }

            XmlDocument doc = new XmlDocument();
            StringBuilder sb = new StringBuilder();
            htmlTableElement.Render(sb);
            string documentXml = sb.ToString();

            /*
             * The document sometimes does not transform because of content
             * loosely containing ampersands. We replace only the strings
             * that are not XML entities.
             */
            documentXml = EscapeAmpersands(documentXml);

            /*
             * The document will not be valid XML if it contains
             * entities recognized by HTML, for example, &nbsp;
             * We cannot remove all entities because some are correct
             * in XML - &amp; &quot; &apos; &gt; &lt;
             */
            string dtd = this.GetXhtmlEntitiesDtd();

            // The entity DTD has to come before the root element so that HTML entities such as
            // &nbsp; resolve during LoadXml. Placeholder {2} puts the page title in escaped, so a
            // title may contain '<' or '&'.
            documentXml = string.Format(@"<?xml version=""1.0"" encoding=""utf-8""?>
                {0}
                    <html xmlns=""http://www.w3.org/1999/xhtml"" 
                      xmlns:fo=""http://www.w3.org/1999/XSL/Format"">
                <head>
                    <title>{2}</title>
                </head>
                    <body>{1}</body>
                </html>", dtd, documentXml, SecurityElement.Escape(pageTitle));

            try
            {
                doc.LoadXml(documentXml);
            }
            catch (XmlException e)
            {
                string[] lines = Regex.Split(documentXml, "\r\n|\r|\n");
                // XmlException line numbers are 1-based, hence the minus one. The split is on
                // every line break that XmlException counts.
                string lineNumberContent = lines[e.LineNumber - 1];
                string message = string.Format("Invalid XHTML. RadGrid has to render correct XHTML in order to export to PDF. Parse error: {0} at line: {1}", e.Message, lineNumberContent.Trim());

                // The parse failure is wrapped so that callers see a grid-specific exception
                // carrying the offending line's text.
                throw new GridPdfExportException(message);
            }

            XslCompiledTransform xslt = new XslCompiledTransform(false);

            // Get the embedded stylesheet from the assembly
            Assembly currentAssembly = Assembly.GetExecutingAssembly();
            // The stylesheet is an embedded resource, so renaming its namespace or folder breaks
            // the lookup. A missing resource gives a null stream, and Load then fails.
            using (Stream xsltInStream = currentAssembly.GetManifestResourceStream("TelerikData.GridExport.PDF.XSLTransform.xhtml2fo.xsl"))
            {
                XmlDocument xsltDoc = new XmlDocument();
                xsltDoc.Load(xsltInStream);

                xslt.Load(xsltDoc);
            }


            // Create a temporary intermediate document to hold the XSL-FO document
            using (StringWriter fosw = new StringWriter())
            {
                XsltArgumentList xsltArgs = new XsltArgumentList();
                this.AddXhtmlToXslFoTransformParameters(pdfExportSettings, ref xsltArgs);

                // The parameters are the ones set below. A page setting that was not passed leaves
                // the stylesheet's own default in place.
                xslt.Transform(doc, xsltArgs, fosw);

                // Note: because of bugs in XslCompiledTransform we
                // need to replace it this way instead of using <xsl:value-of/>
                // in XSLT
                string fo = fosw.ToString().Replace("pxpx", "px");

                StringReader sr = new StringReader(fo);

                ApocDriver driver = ApocDriver.Make();
                PdfRendererOptions pdfOptions = new PdfRendererOptions();
                this.ConfigurePdfOptions(pdfExportSettings, ref pdfOptions);

                driver.Options = pdfOptions;

                driver.Render(sr, outputStream);
            }
        }
        #endregion

        /// <summary>
        /// Configures PDF settings for the apoc PDF converter
        /// </summary>
        /// <param name="pdfExportSettings">prepared settings</param>
        /// <param name="pdfRendererOptions">options instance to hold settings</param>
        private void ConfigurePdfOptions(ExportSettings.PDF pdfExportSettings, ref PdfRendererOptions pdfRendererOptions)
        {
            // With no settings, the renderer options keep their defaults.
            if (pdfExportSettings == null)
                return;

            if (pdfRendererOptions == null)
            {
                pdfRendererOptions = new PdfRendererOptions();
            }

            // The font type is always copied. Text properties are copied only when non-empty, so
            // empty strings keep the renderer defaults.
            pdfRendererOptions.FontType = pdfExportSettings.FontType;

            if (!string.IsNullOrEmpty(pdfExportSettings.Author))
            {
                pdfRendererOptions.Author = pdfExportSettings.Author;
            }

            if (!string.IsNullOrEmpty(pdfExportSettings.Title))
            {
                pdfRendererOptions.Title = pdfExportSettings.Title;
            }

            if (!string.IsNullOrEmpty(pdfExportSettings.Subject))
            {
                pdfRendererOptions.Subject = pdfExportSettings.Subject;
            }

            if (!string.IsNullOrEmpty(pdfExportSettings.Creator))
            {
                pdfRendererOptions.Creator = pdfExportSettings.Creator;
            }

            if (!string.IsNullOrEmpty(pdfExportSettings.Producer))
            {
                pdfRendererOptions.Producer = pdfExportSettings.Producer;
            }

            // Keywords are added in their order. This expects a non-null collection, since a null
            // collection throws.
            foreach (string keyword in pdfExportSettings.Keywords)
            {
                pdfRendererOptions.AddKeyword(keyword);
            }
        }

        /// <summary>
        /// Sets settings (xslt arguments) for xslt transform
        /// </summary>
        /// <param name="pdfExportSettings">settings</param>
        /// <param name="xsltArgs">instance to hold settings</param>
        private void AddXhtmlToXslFoTransformParameters(ExportSettings.PDF pdfExportSettings, ref XsltArgumentList xsltArgs)
        {
            if (pdfExportSettings == null)
                return;

            if (xsltArgs == null)
            {
                xsltArgs = new XsltArgumentList();
            }

            // Only positive values are passed, so zero or a negative value keeps the stylesheet
            // default. Each value is written as millimetres, for example 210 becomes "210mm". The
            // number uses the current culture, so a decimal comma can appear for fractional
            // values.
            if (pdfExportSettings.PageWidth > 0)
            {
                xsltArgs.AddParam("page-width", "", string.Format("{0}mm", pdfExportSettings.PageWidth));
            }

            if (pdfExportSettings.PageHeight > 0)
            {
                xsltArgs.AddParam("page-height", "", string.Format("{0}mm", pdfExportSettings.PageHeight));
            }

            if (pdfExportSettings.PageTopMargin > 0)
            {
                xsltArgs.AddParam("page-margin-top", "", string.Format("{0}mm", pdfExportSettings.PageTopMargin));
            }

            if (pdfExportSettings.PageBottomMargin > 0)
            {
                xsltArgs.AddParam("page-margin-bottom", "", string.Format("{0}mm", pdfExportSettings.PageBottomMargin));
            }

            if (pdfExportSettings.PageLeftMargin > 0)
            {
                xsltArgs.AddParam("page-margin-left", "", string.Format("{0}mm", pdfExportSettings.PageLeftMargin));
            }

            if (pdfExportSettings.PageRightMargin > 0)
            {
                xsltArgs.AddParam("page-margin-right", "", string.Format("{0}mm", pdfExportSettings.PageRightMargin));
            }

            if (pdfExportSettings.PageHeaderMargin > 0)
            {
                xsltArgs.AddParam("page-header-margin", "", string.Format("{0}mm", pdfExportSettings.PageHeaderMargin));
            }

            if (pdfExportSettings.PageFooterMargin > 0)
            {
                xsltArgs.AddParam("page-footer-margin", "", string.Format("{0}mm", pdfExportSettings.PageFooterMargin));
            }
        }

        private string GetXhtmlEntitiesDtd()
        {
            Assembly currentAssembly = Assembly.GetExecutingAssembly();
            // This is read on every export. It is the same kind of resource lookup as the
            // stylesheet, and a missing resource gives a null stream, which StreamReader rejects.
            using (Stream stream = currentAssembly.GetManifestResourceStream("TelerikData.GridExport.PDF.XSLTransform.XhtmlEntities.dtd"))
            {
                using (TextReader sr = new StreamReader(stream))
                {
                    return sr.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Detects ampersands that are not part of a valid entity. We don't want to see 'Paris & Co.' on a grid cell
        /// instead::'Paris &amp; Co.'
        /// This is a workaround of a bug with the transformation - when the ampersand is loosely stuck it breaks
        /// up the XSL-fo, thus must detect such occurrences.
        /// </summary>
        /// <param name="input">The generated XML content</param>
        /// <returns>The XML with the loose ampersands replaced with html ampersand entities</returns>
        internal static string EscapeAmpersands(string input)
        {
            // Matches an ampersand unless it starts an entity-like run of '#', digits or letters
            // closed by ';'. Example: "Paris & Co." becomes "Paris &amp; Co.", while "&nbsp;",
            // "&#160;" and "&amp;" stay unchanged, so escaping twice changes nothing.
            return Regex.Replace(input, @"&(?![#0-9a-zA-Z]+;)", @"&amp;");
        }
    }

    /// <summary>
    /// Exception raised when the grid cannot be exported to PDF
    /// </summary>
    public class GridPdfExportException : System.ApplicationException
    {
        /// <summary>
        /// Inits an PDF export exception
        /// </summary>
        /// <param name="message"></param>
        public GridPdfExportException(string message) : base(message)
        {
        }
    }
}
