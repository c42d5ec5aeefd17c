/*
 * Exercises the CSV exporter against small grids from the Grids helper and reads the written file
 * back line by line. The tests cover quoting with the culture's list separator, hidden columns and
 * rows, the choice of summary rows, a custom first row and cell formatting, paging with the grid's
 * state put back, and writing only the child view that is shown. Most tests turn quoting off and
 * use "|" as the delimiter, so lines compare as plain strings.
 */
namespace Tests
{
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using Telerik.WinControls.UI;
    using Telerik.WinControls.UI.Export;
    using Telerik.WinControls.UI.Export.CSV;
    using Xunit;

    public class CsvExportTests
    {
        /// <summary>
        /// The exporter is given a .txt name but the file is read back as .csv, so the tests expect
        /// the exporter to set its own extension.
        /// </summary>
        private static string[] Export(ExportToCSV exporter)
        {
            string file = Grids.TempFile("grid.txt");
            exporter.RunExport(file);
            return File.ReadAllLines(Path.ChangeExtension(file, "csv"));
        }

        [Fact]
        public void GridIsWrittenAsQuotedRowsWithTheCulturesListSeparator()
        {
            string separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            RadGridView grid = Grids.Create(new object[] { "Ann", 2, null }, new object[] { "Bob", 3, null });

            string[] lines = Export(new ExportToCSV(grid));

            // Each column name is quoted and joined with the culture's separator; with a semicolon
            // this gives "Name";"Amount";"Date".
            Assert.Equal(new[] { "Name", "Amount", "Date" }.Select(text => "\"" + text + "\"").Aggregate((a, b) => a + separator + b), lines[0]);
            // A null date becomes an empty quoted field, and three lines means the header plus the
            // two data rows.
            Assert.Equal("\"Ann\"" + separator + "\"2\"" + separator + "\"\"", lines[1]);
            Assert.Equal(3, lines.Length);
        }

        [Fact]
        public void HiddenColumnAndRowAreSkippedOrExported()
        {
            RadGridView grid = Grids.Sample();
            grid.Columns[1].IsVisible = false;
            grid.Rows[1].IsVisible = false;
            ExportToCSV exporter = new ExportToCSV(grid);
            exporter.EncloseDataWithQuotes = false;
            exporter.ColumnDelimiter = "|";

            string[] skipped = Export(exporter);
            exporter.HiddenColumnOption = HiddenOption.Export;
            exporter.HiddenRowOption = HiddenOption.Export;
            string[] exported = Export(exporter);

            // Before the options change, column 1 and row 1 are left out, so Amount and Bob are
            // missing; dates are compared through the grid's own values.
            Assert.Equal(new[] { "Name|Date", "Ann|" + grid.Rows[0].Cells[2].Value, "Cy|" + grid.Rows[2].Cells[2].Value }, skipped);
            // Exporting the hidden items brings back all four lines, with Bob in his place after
            // Ann.
            Assert.Equal(4, exported.Length);
            Assert.Equal("Bob|20|" + grid.Rows[1].Cells[2].Value, exported[2]);
        }

        [Theory]
        [InlineData(SummariesOption.ExportAll, "top", "bottom")]
        [InlineData(SummariesOption.ExportTopSummaries, "top", null)]
        [InlineData(SummariesOption.ExportBottomSummaries, null, "bottom")]
        [InlineData(SummariesOption.DoNotExport, null, null)]
        public void SummariesOptionKeepsTheChosenSummaryRows(SummariesOption option, string top, string bottom)
        {
            RadGridView grid = Grids.Sample();
            GridViewSummaryRowItem topItem = new GridViewSummaryRowItem();
            topItem.Add(new GridViewSummaryItem("Name", "top", GridAggregateFunction.Count));
            GridViewSummaryRowItem bottomItem = new GridViewSummaryRowItem();
            bottomItem.Add(new GridViewSummaryItem("Name", "bottom", GridAggregateFunction.Count));
            grid.MasterTemplate.SummaryRowsTop.Add(topItem);
            grid.MasterTemplate.SummaryRowsBottom.Add(bottomItem);
            ExportToCSV exporter = new ExportToCSV(grid);
            exporter.SummariesExportOption = option;
            exporter.EncloseDataWithQuotes = false;
            exporter.ColumnDelimiter = "|";

            string[] lines = Export(exporter);

            // The summary format has no placeholder, so the top row reads "top" under Name with
            // two empty fields: "top||". Without a top row, only the header is compared.
            Assert.Equal(new[] { "Name|Amount|Date", top == null ? null : "top||" }.Where(line => line != null).ToArray(), lines.Take(top == null ? 1 : 2).ToArray());
            // The last line is the bottom summary when it is kept, and the last data row, Cy,
            // otherwise.
            Assert.Equal(bottom == null ? "Cy" : "bottom", lines.Last().Split('|')[0]);
        }

        [Fact]
        public void CustomRowComesFirstAndFormattingChangesAreWritten()
        {
            ExportToCSV exporter = new ExportToCSV(Grids.Sample());
            exporter.ColumnDelimiter = ",";
            exporter.CSVTableCreated += (sender, e) => exporter.AddCustomCSVRow(e.CSVTableElement, "Report", "2024");
            exporter.CSVCellFormatting += (sender, e) =>
            {
                if (e.GridColumnIndex == 0 && "Bob".Equals(e.InnerCellValue))
                {
                    e.CSVCellElement.Value = "Robert";
                }
            };

            string[] lines = Export(exporter);

            Assert.Equal("\"Report\",\"2024\"", lines[0]);
            Assert.Equal("\"Name\",\"Amount\",\"Date\"", lines[1]);
            Assert.StartsWith("\"Robert\",", lines[3]);
        }

        [Fact]
        public void PagingOptionChoosesPagesAndGridStateIsPutBack()
        {
            RadGridView grid = Grids.Sample();
            // Two rows per page and page index 1 leave only Cy, the third sample row, on the shown
            // page.
            grid.MasterTemplate.PageSize = 2;
            grid.EnablePaging = true;
            grid.MasterTemplate.MoveToPage(1);
            grid.CurrentRow = grid.Rows[2];
            grid.Rows[0].IsSelected = true;
            int selectionChanges = 0;
            grid.SelectionChanged += (sender, e) => selectionChanges++;
            ExportToCSV exporter = new ExportToCSV(grid);
            exporter.PagingExportOption = PagingExportOption.CurrentPage;

            string[] currentPage = Export(exporter);
            // Exporting the current page must raise no SelectionChanged on the grid.
            Assert.Equal(0, selectionChanges);
            exporter.PagingExportOption = PagingExportOption.AllPages;
            string[] allPages = Export(exporter);

            Assert.Equal(2, currentPage.Length);
            Assert.StartsWith("\"Cy\"", currentPage[1]);
            // All pages give the header and all three rows; paging, page index, current row and
            // selection must all be as they were before the exports.
            Assert.Equal(4, allPages.Length);
            Assert.True(grid.EnablePaging);
            Assert.Equal(1, grid.MasterTemplate.PageIndex);
            Assert.Same(grid.Rows[2], grid.CurrentRow);
            Assert.Equal(new[] { grid.Rows[0], grid.Rows[2] }, grid.SelectedRows);
        }

        [Fact]
        public void CurrentViewWritesTheChildViewThatIsShown()
        {
            RadGridView grid = Grids.WithChildTemplate();
            GridViewHierarchyRowInfo order = (GridViewHierarchyRowInfo)grid.Rows[0];
            order.ActiveView = order.Views[1];
            ExportToCSV exporter = new ExportToCSV(grid);
            exporter.ExportHierarchy = true;
            exporter.ChildViewExportMode = ChildViewExportMode.CurrentView;

            string[] lines = Export(exporter);

            // Only the active second view is written: its text "rush" appears, and "pen", which
            // the test expects only outside it, does not.
            Assert.Contains(lines, line => line.Contains("rush"));
            Assert.DoesNotContain(lines, line => line.Contains("pen"));
            Assert.Same(order.Views[1], order.ActiveView);
        }
    }
}
