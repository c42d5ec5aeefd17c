/*
 * Checks the SpreadsheetML that ExportToExcelML writes, by loading the .xls file as XML and
 * querying it with the ss prefix bound to the spreadsheet namespace. The tests cover sheet layout
 * and data types, group rows merged across columns, hidden rows, shared styles with a custom first
 * row, dates before 1900, the row formatting event and the declared encoding.
 */
namespace Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using Telerik.WinControls.Data;
    using Telerik.WinControls.UI;
    using Telerik.WinControls.UI.Export;
    using Xunit;

    public class ExcelExportTests
    {
        /// <summary>
        /// Shared by all tests; every XPath below uses the ss prefix, which must be registered here
        /// or the queries throw.
        /// </summary>
        private static XmlNamespaceManager names = CreateNames();

        private static XmlNamespaceManager CreateNames()
        {
            XmlNamespaceManager manager = new XmlNamespaceManager(new NameTable());
            manager.AddNamespace("ss", "urn:schemas-microsoft-com:office:spreadsheet");
            return manager;
        }

        private static XmlDocument Export(ExportToExcelML exporter)
        {
            string file = Grids.TempFile("grid.txt");
            exporter.RunExport(file);
            XmlDocument document = new XmlDocument();
            document.Load(Path.ChangeExtension(file, "xls"));
            return document;
        }

        private static string[] Texts(XmlNode row)
        {
            return row.SelectNodes("ss:Cell", names).Cast<XmlNode>().Select(cell => cell.InnerText).ToArray();
        }

        [Fact]
        public void GridIsWrittenAsAWorkbookWithTypedData()
        {
            XmlDocument document = Export(new ExportToExcelML(Grids.Sample()));

            XmlNode sheet = document.SelectSingleNode("/ss:Workbook/ss:Worksheet", names);
            Assert.Equal("Sheet", sheet.Attributes["ss:Name"].Value);
            Assert.Equal(3, sheet.SelectNodes("ss:Table/ss:Column", names).Count);
            XmlNodeList rows = sheet.SelectNodes("ss:Table/ss:Row", names);
            Assert.Equal(4, rows.Count);
            Assert.Equal(new[] { "Name", "Amount", "Date" }, Texts(rows[0]));
            Assert.Equal(new[] { "Bob", "20", "2024-03-04T00:00:00" }, Texts(rows[2]));
            // Row 1 is Ann's data row, whose cells are typed String, Number and DateTime, and
            // dates are written in ISO form with a time part.
            Assert.Equal(new[] { "String", "Number", "DateTime" }, rows[1].SelectNodes("ss:Cell/ss:Data/@ss:Type", names).Cast<XmlNode>().Select(type => type.Value));
        }

        [Fact]
        public void GroupRowIsOneCellMergedAcrossTheOtherColumns()
        {
            RadGridView grid = Grids.Sample();
            grid.MasterTemplate.GroupDescriptors.Add(new GroupDescriptor("Name"));

            XmlNodeList rows = Export(new ExportToExcelML(grid)).SelectNodes("//ss:Row", names);

            // Data rows under a Name group hold only Amount and Date, so the group header spans
            // two columns. MergeAcross counts the cells added to the right of the first, which
            // gives 1.
            Assert.Equal(new[] { "Name: Ann" }, Texts(rows[1]));
            Assert.Equal("1", rows[1].SelectSingleNode("ss:Cell/@ss:MergeAcross", names).Value);
            Assert.Equal(new[] { "10.5", "2024-01-02T00:00:00" }, Texts(rows[2]));
        }

        [Fact]
        public void HiddenRowIsMarkedHiddenOrLeftOut()
        {
            RadGridView grid = Grids.Sample();
            grid.Rows[1].IsVisible = false;
            ExportToExcelML exporter = new ExportToExcelML(grid);

            XmlNodeList marked = Export(exporter).SelectNodes("//ss:Row", names);
            exporter.HiddenRowOption = HiddenOption.DoNotExport;
            XmlNodeList left = Export(exporter).SelectNodes("//ss:Row", names);

            // By default the hidden row is kept but marked ss:Hidden="1", and index 2 is Bob after
            // the header and Ann. With DoNotExport, only the header, Ann and Cy remain.
            Assert.Equal("1", marked[2].Attributes["ss:Hidden"].Value);
            Assert.Equal(new[] { "Bob" }, Texts(marked[2]).Take(1));
            Assert.Equal(3, left.Count);
            Assert.Equal("Cy", Texts(left[2])[0]);
        }

        [Fact]
        public void EqualCellsShareOneStyleAndCustomRowComesFirst()
        {
            ExportToExcelML exporter = new ExportToExcelML(Grids.Sample());
            exporter.ExcelTableCreated += (sender, e) => exporter.AddCustomExcelRow(e.ExcelTableElement, 20, "Report").FontStyle.Bold = true;

            XmlDocument document = Export(exporter);

            // The bold custom cell gets one style, and every other cell, header included, shares a
            // second one, so equal formats yield one Style entry.
            Assert.Equal(2, document.SelectNodes("//ss:Styles/ss:Style", names).Count);
            Assert.Single(document.SelectNodes("//ss:Row[position() > 1]/ss:Cell/@ss:StyleID", names).Cast<XmlNode>().Select(id => id.Value).Distinct());
            XmlNode first = document.SelectSingleNode("//ss:Row", names);
            Assert.Equal(new[] { "Report" }, Texts(first));
            // MergeAcross 2 spans the custom cell over all three columns.
            Assert.Equal("2", first.SelectSingleNode("ss:Cell/@ss:MergeAcross", names).Value);
        }

        [Fact]
        public void DateBefore1900IsWrittenAsString()
        {
            RadGridView grid = Grids.Create(new object[] { "Old", 1, new DateTime(1850, 7, 1) });

            // Row[2] and Cell[3] are 1-based, which selects the Date cell of the first data row.
            XmlNode data = Export(new ExportToExcelML(grid)).SelectSingleNode("//ss:Row[2]/ss:Cell[3]/ss:Data", names);

            // The date is written as text in month/day/year form instead of as a DateTime value.
            Assert.Equal("String", data.Attributes["ss:Type"].Value);
            Assert.StartsWith("07/01/1850", data.InnerText);
        }

        [Fact]
        public void RowFormattingIsRaisedOncePerRow()
        {
            ExportToExcelML exporter = new ExportToExcelML(Grids.Sample());
            int rows = 0;
            exporter.ExcelRowFormatting += (sender, e) => rows++;

            Export(exporter);

            // The header and three data rows each raise the event once.
            Assert.Equal(4, rows);
        }

        [Fact]
        public void DeclarationNamesTheChosenEncoding()
        {
            ExportToExcelML exporter = new ExportToExcelML(Grids.Create(new object[] { "Café", 1, null }));
            exporter.Encoding = Encoding.GetEncoding("iso-8859-1");

            // XmlDocument.Load decodes by the encoding named in the XML declaration, so "é"
            // survives only if the declaration matches the bytes written.
            Assert.Equal("Café", Texts(Export(exporter).SelectSingleNode("//ss:Row[2]", names))[0]);
        }
    }
}
