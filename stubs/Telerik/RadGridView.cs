// Stand-in for the grid control of the grid control library (RadGridView). The maker's library
// cannot be had and no served package provides it; this plain WinForms Control holds columns,
// rows, child templates, grouping, summary rows and paging through its master template, keeps the
// current row and the selection, and raises SelectionChanged unless the event is suspended.
namespace Telerik.WinControls.UI
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    public class RadGridView : Control
    {
        private readonly GridViewTemplate masterTemplate;
        private readonly GridViewInfo masterView;
        private readonly GridTableElement tableElement;
        private GridViewRowInfo currentRow;

        public RadGridView()
        {
            this.masterTemplate = new GridViewTemplate();
            this.masterTemplate.Owner = this;
            this.masterView = new GridViewInfo(this.masterTemplate, null);
            this.tableElement = new GridTableElement(this);
        }

        /// <summary>
        /// Raised when the current row or a row's selection changes, unless the SelectionChanged
        /// event of the master template's dispatcher is suspended.
        /// </summary>
        public event EventHandler SelectionChanged;

        public GridViewTemplate MasterTemplate
        {
            get { return this.masterTemplate; }
        }

        public GridViewInfo MasterView
        {
            get { return this.masterView; }
        }

        public GridTableElement TableElement
        {
            get { return this.tableElement; }
        }

        public RadElement RootElement
        {
            get { return this.tableElement; }
        }

        public GridViewColumnCollection Columns
        {
            get { return this.masterTemplate.Columns; }
        }

        public GridViewRowCollection Rows
        {
            get { return this.masterTemplate.Rows; }
        }

        public int ColumnCount
        {
            get { return this.masterTemplate.Columns.Count; }
        }

        /// <summary>
        /// The data rows that the master view shows (the current page's when paging).
        /// </summary>
        public int RowCount
        {
            get { return this.masterView.DataRows.Count; }
        }

        public IList<GridViewGroupRowInfo> Groups
        {
            get { return this.masterView.Groups; }
        }

        public bool ShowGroupedColumns
        {
            get { return this.masterTemplate.ShowGroupedColumns; }
            set { this.masterTemplate.ShowGroupedColumns = value; }
        }

        public bool EnablePaging
        {
            get { return this.masterTemplate.EnablePaging; }
            set { this.masterTemplate.EnablePaging = value; }
        }

        public bool AutoSizeRows { get; set; }

        public bool EnableAlternatingRowColor { get; set; }

        /// <summary>
        /// Setting it selects that row alone.
        /// </summary>
        public GridViewRowInfo CurrentRow
        {
            get
            {
                return this.currentRow;
            }
            set
            {
                this.currentRow = value;
                foreach (GridViewRowInfo row in this.SelectedRows)
                {
                    row.IsSelected = false;
                }

                if (value != null)
                {
                    value.IsSelected = true;
                }

                this.OnSelectionChanged();
            }
        }

        public IList<GridViewRowInfo> SelectedRows
        {
            get
            {
                List<GridViewRowInfo> rows = new List<GridViewRowInfo>();
                foreach (GridViewRowInfo row in this.Rows)
                {
                    if (row.IsSelected)
                    {
                        rows.Add(row);
                    }
                }

                return rows;
            }
        }

        public IList<GridViewCellInfo> SelectedCells
        {
            get
            {
                List<GridViewCellInfo> cells = new List<GridViewCellInfo>();
                foreach (GridViewRowInfo row in this.Rows)
                {
                    foreach (GridViewCellInfo cell in row.Cells)
                    {
                        if (cell.IsSelected)
                        {
                            cells.Add(cell);
                        }
                    }
                }

                return cells;
            }
        }

        protected override Size DefaultSize
        {
            get { return new Size(240, 150); }
        }

        /// <summary>
        /// Realises the visual rows of the table element.
        /// </summary>
        public void LoadElementTree()
        {
            this.tableElement.UpdateLayout();
        }

        public void EndInit()
        {
            this.tableElement.UpdateLayout();
        }

        internal void OnSelectionChanged()
        {
            if (this.SelectionChanged != null && !this.masterTemplate.EventDispatcher.IsSuspended(EventDispatcher.SelectionChanged))
            {
                this.SelectionChanged(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Events of a template that can be suspended; SuspendEvent and ResumeEvent nest.
    /// </summary>
    public class EventDispatcher
    {
        public static readonly object CellValidating = new object();
        public static readonly object CellValidated = new object();
        public static readonly object RowValidating = new object();
        public static readonly object RowValidated = new object();
        public static readonly object SelectionChanging = new object();
        public static readonly object SelectionChanged = new object();

        private readonly Dictionary<object, int> suspended = new Dictionary<object, int>();

        public void SuspendEvent(object eventKey)
        {
            int count;
            this.suspended.TryGetValue(eventKey, out count);
            this.suspended[eventKey] = count + 1;
        }

        public void ResumeEvent(object eventKey)
        {
            int count;
            if (this.suspended.TryGetValue(eventKey, out count) && count > 0)
            {
                this.suspended[eventKey] = count - 1;
            }
        }

        public bool IsSuspended(object eventKey)
        {
            int count;
            return this.suspended.TryGetValue(eventKey, out count) && count > 0;
        }
    }

    public class RadScrollBarElement
    {
        public int Value { get; set; }
    }
}
