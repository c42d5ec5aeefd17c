/*
 * Checks two export rules that hold across the grid. The first is how many indent levels an
 * exported row gets from its depth in the hierarchy, with group rows adding none. The second is
 * that a bare file name given to the Excel ML, HTML and PDF exporters lands in the current working
 * directory, with each exporter adding its own extension.
 */
namespace Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using Telerik.WinControls.Data;
    using Telerik.WinControls.UI;
    using Telerik.WinControls.UI.Export;
    using Xunit;

    public class GridTests
    {
        [Fact]
        public void RowExportIndentGivesTopAndFirstLevelRowsNoneAndSkipsGroups()
        {
            RadGridView grid = Grids.WithChildTemplate();
            // A third level is hung under the items template, linking each item row to the parts
            // rows whose Item value matches, so a pen item gains a parts view holding pen.
            GridViewTemplate parts = new GridViewTemplate();
            parts.Columns.Add(new GridViewDataColumn("Item"));
            parts.ParentColumnName = "Item";
            parts.ChildColumnName = "Item";
            grid.MasterTemplate.Templates[0].Templates.Add(parts);
            grid.MasterTemplate.Templates[0].Rows.Add(1, "pen");
            parts.Rows.Add("pen");
            GridViewHierarchyRowInfo order = (GridViewHierarchyRowInfo)grid.Rows[0];
            // Order 1's items are pen, pad and the pen just added, so Last picks the added row,
            // whose parts view holds the pen part; the expected indents are then 0, 0 and 1.
            GridViewHierarchyRowInfo item = (GridViewHierarchyRowInfo)order.ActiveView.Rows.Last();
            GridViewRowInfo part = item.ActiveView.Rows.Last();

            Assert.Equal(0, Utils.GetRowExportIndent(order));
            Assert.Equal(0, Utils.GetRowExportIndent(item));
            Assert.Equal(1, Utils.GetRowExportIndent(part));
            // Grouping by Customer puts the Ann and Bob orders each under its own group row, yet
            // the second order row must still get 0, so group levels add nothing to the indent.
            grid.MasterTemplate.GroupDescriptors.Add(new GroupDescriptor("Customer"));
            Assert.Equal(2, grid.MasterView.Rows.Count(row => row is GridViewGroupRowInfo));
            Assert.Equal(0, Utils.GetRowExportIndent(grid.Rows[1]));
        }

        [Fact]
        public void BareFileNameIsWrittenInTheWorkingDirectory()
        {
            string folder = Path.GetDirectoryName(Grids.TempFile("grid"));
            string workingDirectory = Environment.CurrentDirectory;
            // The working directory is moved to a fresh empty folder and restored in finally so
            // later tests keep theirs; the folder then holds only the three exports, each named
            // grid plus its exporter's extension.
            Environment.CurrentDirectory = folder;
            try
            {
                new ExportToExcelML(Grids.Sample()).RunExport("grid");
                new ExportToHTML(Grids.Sample()).RunExport("grid");
                new ExportToPDF(Grids.Sample()).RunExport("grid");
            }
            finally
            {
                Environment.CurrentDirectory = workingDirectory;
            }

            Assert.Equal(new[] { "grid.htm", "grid.pdf", "grid.xls" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(name => name));
        }
    }
}
