// Stand-in for the visual elements of the grid control library (the table element, its row and
// cell elements and their providers). The maker's library cannot be had and no served package
// provides it. The table element carries the control's Font, ForeColor and BackColor and realises
// one row element, with its cell elements, for each master view row that fits the control's
// height; row and cell elements draw no fill of their own.
namespace Telerik.WinControls.UI
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;

    public class GridTableElement : LightVisualElement
    {
        private readonly List<GridRowElement> visualRows = new List<GridRowElement>();

        public GridTableElement(RadGridView gridView)
        {
            this.GridView = gridView;
            this.VScrollBar = new RadScrollBarElement();
            this.HScrollBar = new RadScrollBarElement();
            this.RowElementProvider = new RowElementProvider(this);
            this.CellElementProvider = new CellElementProvider();
            this.RowScroller = new ItemScroller(this.RowElementProvider);
            this.RowHeight = 24;
            this.AlternatingRowColor = Color.FromArgb(244, 244, 244);
        }

        public RadScrollBarElement VScrollBar { get; private set; }

        public RadScrollBarElement HScrollBar { get; private set; }

        public RowElementProvider RowElementProvider { get; private set; }

        public CellElementProvider CellElementProvider { get; private set; }

        public ItemScroller RowScroller { get; private set; }

        public int RowHeight { get; set; }

        public Color AlternatingRowColor { get; set; }

        public IList<GridRowElement> VisualRows
        {
            get { return this.visualRows; }
        }

        internal RadGridView GridView { get; private set; }

        /// <summary>
        /// The realised cell element of a row and column, else null.
        /// </summary>
        public GridCellElement GetCellElement(GridViewRowInfo row, GridViewColumn column)
        {
            foreach (GridRowElement rowElement in this.visualRows)
            {
                if (rowElement.RowInfo == row)
                {
                    return rowElement.VisualCells.FirstOrDefault(cell => cell.ColumnInfo == column);
                }
            }

            return null;
        }

        /// <summary>
        /// Realises the visible rows of the master view that fit the control's height.
        /// </summary>
        public override void UpdateLayout()
        {
            foreach (GridRowElement rowElement in this.visualRows)
            {
                this.Children.Remove(rowElement);
            }

            this.visualRows.Clear();
            foreach (GridViewRowInfo row in this.GridView.MasterView.Rows)
            {
                if (this.visualRows.Count * this.RowHeight >= this.GridView.Height)
                {
                    break;
                }

                if (!row.IsVisible)
                {
                    continue;
                }

                GridRowElement rowElement = this.RowElementProvider.GetElement(row, null);
                rowElement.InitializeRowView(this);
                this.Children.Add(rowElement);
                rowElement.Initialize(row);
                GridGroupHeaderRowElement groupRowElement = rowElement as GridGroupHeaderRowElement;
                if (groupRowElement != null)
                {
                    groupRowElement.UpdateInfo();
                }
                else
                {
                    foreach (GridViewDataColumn column in row.ViewTemplate.Columns.Where(column => column.IsVisible))
                    {
                        GridCellElement cell = this.CellElementProvider.GetElement(column, rowElement);
                        cell.Initialize(column, rowElement);
                        rowElement.Children.Add(cell);
                        cell.SetContent();
                    }
                }

                this.visualRows.Add(rowElement);
            }
        }

        protected override object GetDefaultValue(string name, object defaultValue)
        {
            switch (name)
            {
                case "Font":
                    return this.GridView.Font;
                case "ForeColor":
                    return this.GridView.ForeColor;
                case "BackColor":
                    return this.GridView.BackColor;
                case "DrawFill":
                    return true;
                default:
                    return defaultValue;
            }
        }
    }

    public class ItemScroller
    {
        public ItemScroller(RowElementProvider elementProvider)
        {
            this.ElementProvider = elementProvider;
        }

        public RowElementProvider ElementProvider { get; private set; }
    }

    /// <summary>
    /// Builds the row element for a row: a group header row element for a group row, a data row
    /// element for a data row, a plain row element otherwise. Cached elements are reused.
    /// </summary>
    public class RowElementProvider
    {
        private readonly GridTableElement tableElement;
        private readonly List<GridRowElement> cache = new List<GridRowElement>();

        public RowElementProvider(GridTableElement tableElement)
        {
            this.tableElement = tableElement;
        }

        public GridRowElement GetElement(GridViewRowInfo row, object context)
        {
            GridRowElement element = this.CreateElement(row, context);
            GridRowElement cached = this.cache.FirstOrDefault(item => item.GetType() == element.GetType());
            if (cached == null)
            {
                return element;
            }

            this.cache.Remove(cached);
            return cached;
        }

        public GridRowElement CreateElement(GridViewRowInfo row, object context)
        {
            if (row is GridViewGroupRowInfo)
            {
                return new GridGroupHeaderRowElement();
            }

            return row is GridViewDataRowInfo ? new GridDataRowElement() : new GridRowElement();
        }

        public void CacheElement(GridRowElement element)
        {
            this.cache.Add(element);
        }

        public SizeF GetElementSize(GridViewRowInfo row)
        {
            return new SizeF(0, this.tableElement.RowHeight);
        }
    }

    /// <summary>
    /// Builds the cell element for a column in a row element: a header cell element in the table
    /// header row, a data cell element otherwise. Cached elements are reused.
    /// </summary>
    public class CellElementProvider
    {
        private readonly List<GridVirtualizedCellElement> cache = new List<GridVirtualizedCellElement>();

        public GridCellElement GetElement(GridViewColumn column, GridRowElement rowElement)
        {
            Type type = rowElement.RowInfo is GridViewTableHeaderRowInfo ? typeof(GridHeaderCellElement) : typeof(GridDataCellElement);
            GridVirtualizedCellElement cached = this.cache.FirstOrDefault(item => item.GetType() == type);
            if (cached == null)
            {
                return type == typeof(GridHeaderCellElement) ? (GridCellElement)new GridHeaderCellElement(column, rowElement) : new GridDataCellElement(column, rowElement);
            }

            this.cache.Remove(cached);
            return cached;
        }

        public void CacheElement(GridVirtualizedCellElement element)
        {
            this.cache.Add(element);
        }
    }

    public class GridRowElement : LightVisualElement
    {
        public GridTableElement TableElement { get; private set; }

        public GridViewRowInfo RowInfo { get; private set; }

        public GridViewTemplate ViewTemplate
        {
            get { return this.RowInfo.ViewTemplate; }
        }

        public bool IsOdd
        {
            get { return this.RowInfo.IsOdd; }
        }

        public bool IsSelected
        {
            get { return this.RowInfo.IsSelected; }
        }

        public bool IsCurrent
        {
            get { return this.TableElement != null && this.RowInfo == this.TableElement.GridView.CurrentRow; }
        }

        public IEnumerable<GridCellElement> VisualCells
        {
            get { return this.Children.OfType<GridCellElement>(); }
        }

        public void InitializeRowView(GridTableElement tableElement)
        {
            this.TableElement = tableElement;
        }

        public void Initialize(GridViewRowInfo rowInfo)
        {
            this.RowInfo = rowInfo;
        }

        public void Detach()
        {
            this.RowInfo = null;
        }
    }

    public class GridDataRowElement : GridRowElement
    {
    }

    /// <summary>
    /// The row element of a group row; UpdateInfo puts the group's "header: value" text into its
    /// content cell.
    /// </summary>
    public class GridGroupHeaderRowElement : GridRowElement
    {
        public GridGroupHeaderRowElement()
        {
            this.ContentCell = new LightVisualElement();
            this.Children.Add(this.ContentCell);
        }

        public LightVisualElement ContentCell { get; private set; }

        public void UpdateInfo()
        {
            this.ContentCell.Text = ((GridViewGroupRowInfo)this.RowInfo).HeaderText;
        }
    }

    public class GridCellElement : LightVisualElement
    {
        public GridCellElement(GridViewColumn column, GridRowElement row)
        {
            this.Initialize(column, row);
        }

        public GridViewColumn ColumnInfo { get; private set; }

        public GridRowElement RowElement { get; private set; }

        public void Initialize(GridViewColumn column, GridRowElement row)
        {
            this.ColumnInfo = column;
            this.RowElement = row;
        }

        /// <summary>
        /// Puts the cell's text: the header text in a header cell, the summary in a summary row,
        /// else the value.
        /// </summary>
        public virtual void SetContent()
        {
            GridViewRowInfo row = this.RowElement.RowInfo;
            GridViewSummaryRowInfo summaryRow = row as GridViewSummaryRowInfo;
            if (summaryRow != null)
            {
                this.Text = summaryRow.GetSummary((GridViewDataColumn)this.ColumnInfo);
            }
            else
            {
                this.Text = Convert.ToString(row.Cells[this.ColumnInfo.Index].Value);
            }
        }

        public void UpdateInfo()
        {
        }

        public void ResetLayout(bool force)
        {
        }

        /// <summary>
        /// The text alignment is the column's unless set on the element.
        /// </summary>
        protected override object GetDefaultValue(string name, object defaultValue)
        {
            return name == "TextAlignment" && this.ColumnInfo != null ? this.ColumnInfo.TextAlignment : defaultValue;
        }
    }

    public class GridVirtualizedCellElement : GridCellElement
    {
        public GridVirtualizedCellElement(GridViewColumn column, GridRowElement row)
            : base(column, row)
        {
        }

        public void Detach()
        {
            this.Initialize(null, null);
        }
    }

    public class GridDataCellElement : GridVirtualizedCellElement
    {
        public GridDataCellElement(GridViewColumn column, GridRowElement row)
            : base(column, row)
        {
        }
    }

    public class GridHeaderCellElement : GridVirtualizedCellElement
    {
        public GridHeaderCellElement(GridViewColumn column, GridRowElement row)
            : base(column, row)
        {
        }

        public override void SetContent()
        {
            this.Text = this.ColumnInfo.HeaderText;
        }

        public void UpdateArrowState()
        {
        }
    }
}
