/*
 * Exports grids to PDF and reads the raw file as text, searching it for text-showing operators and
 * dictionary entries. The tests cover cell and header texts, the title, the child view a handler
 * chooses, and the document settings. Ampersand escaping is also checked directly on its helper.
 */
namespace Tests
{
    using System.IO;
    using System.Linq;
    using System.Text;
    using Telerik.WinControls.UI;
    using Telerik.WinControls.UI.Export;
    using Xunit;

    public class PdfExportTests
    {
        private static string Export(ExportToPDF exporter)
        {
            string file = Grids.TempFile("grid.txt");
            exporter.RunExport(file);
            // Each byte becomes one char, so binary streams cannot fail decoding and the ASCII
            // operators stay searchable.
            return new string(File.ReadAllBytes(Path.ChangeExtension(file, "pdf")).Select(b => (char)b).ToArray());
        }

        [Fact]
        public void GridIsWrittenAsAPdfHoldingEveryText()
        {
            RadGridView grid = Grids.Sample();

            string pdf = Export(new ExportToPDF(grid));

            Assert.StartsWith("%PDF", pdf);
            foreach (string text in new[] { "Name", "Amount", "Date" }.Concat(grid.Rows.SelectMany(row => row.Cells.Select(cell => cell.Value.ToString()))))
            {
                // In PDF a string in parentheses followed by Tj shows that text, so each header
                // and each cell value must appear as its own literal.
                Assert.Contains("(" + text + ") Tj", pdf);
            }
        }

        [Fact]
        public void LooseAmpersandsAreEscapedAndEntitiesLeftAlone()
        {
            Assert.Equal("Paris &amp; Co.", TableViewExporter.EscapeAmpersands("Paris & Co."));
            // Named entities, numeric entities and an already escaped &amp; all pass through
            // unchanged; only a loose ampersand is replaced.
            Assert.Equal("&nbsp; &#160; &amp;", TableViewExporter.EscapeAmpersands("&nbsp; &#160; &amp;"));
        }

        [Fact]
        public void TitleWithAmpersandAndLessThanIsWritten()
        {
            ExportToPDF exporter = new ExportToPDF(Grids.Sample());
            exporter.PageTitle = "Ann & Bob < Cy";

            // The title reaches the PDF as plain text, with & and < left as they are and not
            // turned into entities.
            Assert.Contains("(Ann & Bob < Cy) Tj", Export(exporter));
        }

        [Fact]
        public void ChildViewChosenByTheHandlerIsWritten()
        {
            ExportToPDF exporter = new ExportToPDF(Grids.WithChildTemplate());
            exporter.ExportHierarchy = true;
            exporter.ChildViewExportMode = ChildViewExportMode.ChooseView;
            // With ChooseView the handler picks the child view by index; index 1 is notes, so rush
            // must appear and pen must not.
            exporter.ChildViewExporting += (sender, e) => e.ActiveViewIndex = 1;

            string pdf = Export(exporter);

            Assert.Contains("(rush) Tj", pdf);
            Assert.DoesNotContain("(pen) Tj", pdf);
        }

        [Fact]
        public void SettingsReachTheInfoDictionaryAndMediaBox()
        {
            ExportToPDF exporter = new ExportToPDF(Grids.Sample());
            exporter.PdfExportSettings.Title = "Sales (Q1)";
            exporter.PdfExportSettings.Author = "Ann";
            exporter.PdfExportSettings.PageWidth = 297;
            exporter.PdfExportSettings.PageHeight = 210;

            string pdf = Export(exporter);

            // Parentheses inside a PDF string literal are escaped with a backslash, which is
            // written doubled in the C# literal.
            Assert.Contains("/Title (Sales \\(Q1\\))", pdf);
            Assert.Contains("/Author (Ann)", pdf);
            // The box scales millimetres to points at 72 per inch: 297 × 72 / 25.4 = 841.89 and
            // 210 × 72 / 25.4 = 595.28.
            Assert.Contains("/MediaBox [0 0 841.89 595.28]", pdf);
        }
    }
}
