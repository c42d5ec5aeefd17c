/*
 * Exports grids to HTML and reads the result back with XmlDocument, so every test also requires
 * the output to be well-formed XML. Each case sets one exporter option or handler and runs the
 * export to a fresh temporary path. It then checks the table's header cells, rows, styles or
 * caption through XPath, telling rows apart by their first cell.
 */
namespace Tests
{
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using Telerik.WinControls.UI;
    using Telerik.WinControls.UI.Export;
    using Xunit;

    public class HtmlExportTests
    {
        /// <summary>
        /// The exporter is handed a .txt name but writes an .htm file beside it, so the file is
        /// read back under that extension; Load throws if the output is not well-formed.
        /// </summary>
        private static XmlDocument Export(ExportToHTML exporter)
        {
            string file = Grids.TempFile("grid.txt");
            exporter.RunExport(file);
            XmlDocument document = new XmlDocument();
            document.Load(Path.ChangeExtension(file, "htm"));
            return document;
        }

        private static string[] FirstCells(XmlDocument document)
        {
            // XPath positions start at one, so td[1] yields the first cell of each data row, while
            // header rows use th and are skipped.
            return document.SelectNodes("//tr/td[1]").Cast<XmlNode>().Select(cell => cell.InnerText).ToArray();
        }

        [Fact]
        public void GridIsWrittenAsAnEscapedXhtmlTable()
        {
            RadGridView grid = Grids.Sample();
            grid.Rows[0].Cells[0].Value = "<b>&";

            XmlDocument document = Export(new ExportToHTML(grid));

            Assert.Equal(new[] { "Name", "Amount", "Date" }, document.SelectNodes("//th").Cast<XmlNode>().Select(cell => cell.InnerText));
            // Four rows: the header row plus the three data rows.
            Assert.Equal(4, document.SelectNodes("//table/tr").Count);
            Assert.Equal(new[] { "<b>&", "Bob", "Cy" }, FirstCells(document));
            // The markup in the value must come out as text: InnerText returns the decoded <b>&,
            // and no b element is parsed inside a cell.
            Assert.Null(document.SelectSingleNode("//td/b"));
        }

        [Fact]
        public void CaptionFromTheHandlerIsWritten()
        {
            ExportToHTML exporter = new ExportToHTML(Grids.Sample());
            exporter.HTMLTableCaptionFormatting += (sender, e) => e.CaptionText = "Sales";

            Assert.Equal("Sales", Export(exporter).SelectSingleNode("//table/caption").InnerText);
        }

        [Fact]
        public void HiddenRowIsLeftOutOrCollapsed()
        {
            RadGridView grid = Grids.Sample();
            grid.Rows[1].IsVisible = false;
            ExportToHTML exporter = new ExportToHTML(grid);

            // One exporter runs twice, first with its default hidden-row option, which drops Bob,
            // and then with the option that writes Bob with collapsed visibility.
            string[] leftOut = FirstCells(Export(exporter));
            exporter.HiddenRowOption = HiddenOption.ExportAndHideHiddenCells;
            XmlDocument collapsed = Export(exporter);

            Assert.Equal(new[] { "Ann", "Cy" }, leftOut);
            Assert.Equal(new[] { "Ann", "Bob", "Cy" }, FirstCells(collapsed));
            // tr[td='Bob'] selects the row that has a cell equal to Bob, and its style attribute
            // must carry the collapse.
            Assert.Contains("visibility: collapse", collapsed.SelectSingleNode("//tr[td='Bob']/@style").Value);
        }

        [Fact]
        public void CurrentPageWritesTheShownPageAndAllPagesEveryRow()
        {
            RadGridView grid = Grids.Sample();
            // With two rows per page and page index 1 being the second page, only Cy is shown,
            // which is all the current-page export may write.
            grid.MasterTemplate.PageSize = 2;
            grid.EnablePaging = true;
            grid.MasterTemplate.MoveToPage(1);
            ExportToHTML exporter = new ExportToHTML(grid);
            exporter.PagingExportOption = PagingExportOption.CurrentPage;

            string[] currentPage = FirstCells(Export(exporter));
            exporter.PagingExportOption = PagingExportOption.AllPages;
            string[] allPages = FirstCells(Export(exporter));

            Assert.Equal(new[] { "Cy" }, currentPage);
            Assert.Equal(new[] { "Ann", "Bob", "Cy" }, allPages);
            // Exporting all pages must leave the grid's paging switched on and on the same page it
            // was on before.
            Assert.True(grid.EnablePaging);
            Assert.Equal(1, grid.MasterTemplate.PageIndex);
        }

        [Fact]
        public void VisualSettingsWriteTheGridsFontAndColours()
        {
            RadGridView grid = Grids.Sample();
            grid.Font = new Font(FontFamily.GenericSerif, 12);
            grid.ForeColor = Color.FromArgb(255, 0, 0);
            grid.BackColor = Color.FromArgb(0, 0, 255);
            ExportToHTML exporter = new ExportToHTML(grid);
            exporter.ExportVisualSettings = true;

            XmlDocument document = Export(exporter);

            string style = document.SelectSingleNode("//style").InnerText;
            Assert.Contains("font-size: 12pt;", style);
            Assert.Contains("font-family: " + grid.Font.Name + ";", style);
            // The colours are written as hex: red 255, 0, 0 gives #FF0000 and blue 0, 0, 255 gives
            // #0000FF.
            Assert.Contains("color: #FF0000;", style);
            Assert.Contains("background-color: #0000FF;", style);
            Assert.Contains("height: 24px", document.SelectSingleNode("//tr[td='Bob']/@style").Value);
        }

        [Fact]
        public void FirstLevelChildRowStandsUnderTheMastersColumns()
        {
            ExportToHTML exporter = new ExportToHTML(Grids.WithChildTemplate());
            exporter.ExportHierarchy = true;

            XmlNode row = Export(exporter).SelectSingleNode("//tr[td='pen']");

            // The pen row shows the items template's Order and Item values, 1 and pen, in the
            // cells that stand under the master's Id and Customer columns.
            Assert.Equal(new[] { "1", "pen" }, row.SelectNodes("td").Cast<XmlNode>().Select(cell => cell.InnerText));
        }

        [Fact]
        public void ExportCurrentWritesTheChildViewThatIsShown()
        {
            RadGridView grid = Grids.WithChildTemplate();
            GridViewHierarchyRowInfo order = (GridViewHierarchyRowInfo)grid.Rows[0];
            // Views[1] is the notes view, so ExportCurrent must write rush from notes and leave
            // out pen from items.
            order.ActiveView = order.Views[1];
            ExportToHTML exporter = new ExportToHTML(grid);
            exporter.ExportHierarchy = true;
            exporter.ChildViewExportMode = ChildViewExportMode.ExportCurrent;

            XmlDocument document = Export(exporter);

            Assert.NotNull(document.SelectSingleNode("//tr[td='rush']"));
            Assert.Null(document.SelectSingleNode("//tr[td='pen']"));
        }
    }
}
