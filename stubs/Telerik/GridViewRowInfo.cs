// Stand-in for the rows and cells of the grid control library (GridViewRowInfo and its data,
// hierarchy, group, table header and summary rows; GridViewCellInfo). The maker's library cannot
// be had and no served package provides it. A row has one cell per column of its template; its
// Parent is its group row or its hierarchy row, and null for a row of the master view.
namespace Telerik.WinControls.UI
{
    using System.Collections.Generic;

    public enum SystemRowPosition
    {
        Top,
        Bottom
    }

    public class GridViewRowInfo : IHierarchicalRow
    {
        private readonly List<GridViewCellInfo> cells = new List<GridViewCellInfo>();
        private bool isSelected;

        public GridViewRowInfo(GridViewTemplate viewTemplate)
        {
            this.ViewTemplate = viewTemplate;
            this.IsVisible = true;
        }

        public GridViewTemplate ViewTemplate { get; private set; }

        public IHierarchicalRow Parent { get; internal set; }

        /// <summary>
        /// One cell per column of the template.
        /// </summary>
        public IList<GridViewCellInfo> Cells
        {
            get
            {
                while (this.cells.Count < this.ViewTemplate.Columns.Count)
                {
                    this.cells.Add(new GridViewCellInfo(this, this.ViewTemplate.Columns[this.cells.Count]));
                }

                return this.cells;
            }
        }

        /// <summary>
        /// The row's index among its template's data rows; -1 for other rows.
        /// </summary>
        public int Index
        {
            get { return this.ViewTemplate.Rows.IndexOf(this); }
        }

        public bool IsVisible { get; set; }

        public bool IsOdd
        {
            get { return this.Index % 2 == 1; }
        }

        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                this.isSelected = value;
                if (this.ViewTemplate.Owner != null)
                {
                    this.ViewTemplate.Owner.OnSelectionChanged();
                }
            }
        }
    }

    public class GridViewDataRowInfo : GridViewRowInfo
    {
        public GridViewDataRowInfo(GridViewTemplate viewTemplate)
            : base(viewTemplate)
        {
        }
    }

    /// <summary>
    /// A data row of a template with child templates: one view per child template, holding the
    /// child rows that belong to this row.
    /// </summary>
    public class GridViewHierarchyRowInfo : GridViewDataRowInfo
    {
        private List<GridViewInfo> views;
        private GridViewInfo activeView;

        public GridViewHierarchyRowInfo(GridViewTemplate viewTemplate)
            : base(viewTemplate)
        {
        }

        public IList<GridViewInfo> Views
        {
            get
            {
                if (this.views == null)
                {
                    this.views = new List<GridViewInfo>();
                    foreach (GridViewTemplate template in this.ViewTemplate.Templates)
                    {
                        this.views.Add(new GridViewInfo(template, this));
                    }
                }

                return this.views;
            }
        }

        /// <summary>
        /// The first view unless another was set.
        /// </summary>
        public GridViewInfo ActiveView
        {
            get { return this.activeView ?? (this.Views.Count > 0 ? this.Views[0] : null); }
            set { this.activeView = value; }
        }
    }

    public class GridViewSystemRowInfo : GridViewRowInfo
    {
        public GridViewSystemRowInfo(GridViewTemplate viewTemplate, SystemRowPosition rowPosition)
            : base(viewTemplate)
        {
            this.RowPosition = rowPosition;
        }

        public SystemRowPosition RowPosition { get; private set; }
    }

    public class GridViewTableHeaderRowInfo : GridViewSystemRowInfo
    {
        public GridViewTableHeaderRowInfo(GridViewTemplate viewTemplate)
            : base(viewTemplate, SystemRowPosition.Top)
        {
        }
    }

    /// <summary>
    /// A summary row of a view, computing its items over the view's data rows.
    /// </summary>
    public class GridViewSummaryRowInfo : GridViewSystemRowInfo
    {
        private readonly GridViewSummaryRowItem summaryRowItem;
        private readonly IList<GridViewRowInfo> dataRows;

        public GridViewSummaryRowInfo(GridViewTemplate viewTemplate, SystemRowPosition rowPosition, GridViewSummaryRowItem summaryRowItem, IList<GridViewRowInfo> dataRows)
            : base(viewTemplate, rowPosition)
        {
            this.summaryRowItem = summaryRowItem;
            this.dataRows = dataRows;
        }

        /// <summary>
        /// The formatted aggregates of the items on this column, empty when none names it.
        /// </summary>
        public string GetSummary(GridViewDataColumn column)
        {
            List<string> parts = new List<string>();
            foreach (GridViewSummaryItem item in this.summaryRowItem)
            {
                if (item.Name == column.Name)
                {
                    parts.Add(item.Evaluate(this.dataRows, column));
                }
            }

            return string.Join(" ", parts);
        }
    }

    /// <summary>
    /// The group row of one value of a grouped column, parent of its rows.
    /// </summary>
    public class GridViewGroupRowInfo : GridViewRowInfo
    {
        public GridViewGroupRowInfo(GridViewTemplate viewTemplate, GridViewColumn column, object key)
            : base(viewTemplate)
        {
            this.Column = column;
            this.Key = key;
        }

        public GridViewColumn Column { get; private set; }

        public object Key { get; private set; }

        public string HeaderText
        {
            get { return this.Column.HeaderText + ": " + this.Key; }
        }
    }

    public class GridViewCellInfo
    {
        private bool isSelected;

        public GridViewCellInfo(GridViewRowInfo rowInfo, GridViewColumn columnInfo)
        {
            this.RowInfo = rowInfo;
            this.ColumnInfo = columnInfo;
        }

        public GridViewRowInfo RowInfo { get; private set; }

        public GridViewColumn ColumnInfo { get; private set; }

        public object Value { get; set; }

        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                this.isSelected = value;
                if (this.RowInfo.ViewTemplate.Owner != null)
                {
                    this.RowInfo.ViewTemplate.Owner.OnSelectionChanged();
                }
            }
        }
    }
}
