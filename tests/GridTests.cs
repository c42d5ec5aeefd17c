namespace Tests
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using Telerik.WinControls.Data;
    using Telerik.WinControls.Export;
    using Telerik.WinControls.UI;
    using Telerik.WinControls.UI.Export;
    using Xunit;

    public class GridTests
    {
        [Fact]
        public void TraverserWalksHeaderGroupsChildViewsAndComputedSummary()
        {
            RadGridView grid = Grids.WithChildTemplate();
            grid.Rows.Add(3, "Ann");
            grid.MasterTemplate.GroupDescriptors.Add(new GroupDescriptor("Customer"));
            GridViewSummaryRowItem sums = new GridViewSummaryRowItem();
            sums.Add(new GridViewSummaryItem("Id", "Sum: {0}", GridAggregateFunction.Sum));
            grid.MasterTemplate.SummaryRowsBottom.Add(sums);

            ExportGridTraverser traverser = new ExportGridTraverser(grid.MasterView);
            traverser.ProcessHierarchy = true;
            List<string> rows = new List<string>();
            while (traverser.MoveNext())
            {
                GridViewRowInfo row = traverser.Current;
                rows.Add(row is GridViewGroupRowInfo ? ((GridViewGroupRowInfo)row).HeaderText
                    : row is GridViewSummaryRowInfo ? ((GridViewSummaryRowInfo)row).GetSummary(grid.Columns["Id"])
                    : row is GridViewTableHeaderRowInfo ? "header"
                    : string.Join("/", row.Cells.Select(cell => cell.Value)));
            }

            Assert.Equal(new[] { "header", "Customer: Ann", "1/Ann", "header", "1/pen", "1/pad", "3/Ann", "header",
                "Customer: Bob", "2/Bob", "header", "2/ink", "Sum: 6" }, rows);
        }

        [Fact]
        public void RowExportIndentCountsHierarchyLevelsButNotGroups()
        {
            RadGridView grid = Grids.WithChildTemplate();
            GridViewTemplate parts = new GridViewTemplate();
            parts.Columns.Add(new GridViewDataColumn("Item"));
            parts.ParentColumnName = "Item";
            parts.ChildColumnName = "Item";
            grid.MasterTemplate.Templates[0].Templates.Add(parts);
            grid.MasterTemplate.Templates[0].Rows.Add(1, "pen");
            parts.Rows.Add("pen");
            GridViewHierarchyRowInfo order = (GridViewHierarchyRowInfo)grid.Rows[0];
            GridViewHierarchyRowInfo item = (GridViewHierarchyRowInfo)order.ActiveView.Rows.Last();
            GridViewRowInfo part = item.ActiveView.Rows.Last();

            Assert.Equal(0, Utils.GetRowExportIndent(order));
            Assert.Equal(2, Utils.GetRowExportIndent(part));
            grid.MasterTemplate.GroupDescriptors.Add(new GroupDescriptor("Customer"));
            Assert.Equal(2, grid.MasterView.Rows.Count(row => row is GridViewGroupRowInfo));
            Assert.Equal(0, Utils.GetRowExportIndent(grid.Rows[1]));
        }

        [Fact]
        public void BackColorOfACellIsTheTableElementsFill()
        {
            RadGridView grid = Grids.Sample();
            grid.BackColor = Color.FromArgb(10, 20, 30);
            grid.LoadElementTree();
            GridCellElement cell = grid.TableElement.GetCellElement(grid.Rows[0], grid.Columns[0]);

            Assert.Equal(Color.FromArgb(10, 20, 30).ToArgb(), Utils.GetBackColor(cell).ToArgb());
        }
    }
}
