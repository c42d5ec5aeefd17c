// Stand-in for the templates and views of the grid control library (GridViewTemplate, GridViewInfo,
// GridTraverser, group descriptors and summary items). The maker's library cannot be had and no
// served package provides it. A template holds columns, data rows, child templates, grouping,
// summary rows and paging; a view lists a template's rows in display order: the table header row,
// the top summary rows, the data rows (when grouped, each group row followed by its rows), the
// bottom summary rows.
namespace Telerik.WinControls.UI
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using Telerik.WinControls.Data;

    /// <summary>
    /// A row that is the parent of rows.
    /// </summary>
    public interface IHierarchicalRow
    {
        IHierarchicalRow Parent { get; }
    }

    public class GridViewTemplate
    {
        private bool enablePaging;

        public GridViewTemplate()
        {
            this.Columns = new GridViewColumnCollection(this);
            this.Rows = new GridViewRowCollection(this);
            this.Templates = new List<GridViewTemplate>();
            this.GroupDescriptors = new Collection<GroupDescriptor>();
            this.SummaryRowsTop = new List<GridViewSummaryRowItem>();
            this.SummaryRowsBottom = new List<GridViewSummaryRowItem>();
            this.EventDispatcher = new EventDispatcher();
            this.PageSize = 20;
        }

        public RadGridView Owner { get; internal set; }

        public GridViewColumnCollection Columns { get; private set; }

        public GridViewRowCollection Rows { get; private set; }

        /// <summary>
        /// Child templates; add them before the rows, so that the rows become hierarchy rows.
        /// </summary>
        public IList<GridViewTemplate> Templates { get; private set; }

        /// <summary>
        /// For a child template: the column of the parent template whose value a child row
        /// matches in its ChildColumnName column.
        /// </summary>
        public string ParentColumnName { get; set; }

        public string ChildColumnName { get; set; }

        public Collection<GroupDescriptor> GroupDescriptors { get; private set; }

        public IList<GridViewSummaryRowItem> SummaryRowsTop { get; private set; }

        public IList<GridViewSummaryRowItem> SummaryRowsBottom { get; private set; }

        public EventDispatcher EventDispatcher { get; private set; }

        public bool ShowGroupedColumns { get; set; }

        /// <summary>
        /// Switching paging resets the page index to 0.
        /// </summary>
        public bool EnablePaging
        {
            get
            {
                return this.enablePaging;
            }
            set
            {
                this.enablePaging = value;
                this.PageIndex = 0;
            }
        }

        public int PageSize { get; set; }

        public int PageIndex { get; private set; }

        public bool MoveToPage(int pageIndex)
        {
            if (pageIndex < 0 || pageIndex * this.PageSize >= Math.Max(this.Rows.Count, 1))
            {
                return false;
            }

            this.PageIndex = pageIndex;
            return true;
        }
    }

    public class GridViewColumnCollection : Collection<GridViewDataColumn>
    {
        private readonly GridViewTemplate owner;

        public GridViewColumnCollection(GridViewTemplate owner)
        {
            this.owner = owner;
        }

        public GridViewDataColumn this[string name]
        {
            get { return this.First(column => column.Name == name); }
        }

        protected override void InsertItem(int index, GridViewDataColumn item)
        {
            item.OwnerTemplate = this.owner;
            base.InsertItem(index, item);
        }
    }

    public class GridViewRowCollection : Collection<GridViewRowInfo>
    {
        private readonly GridViewTemplate owner;

        public GridViewRowCollection(GridViewTemplate owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Adds a row with one value per column; a template with child templates gets a
        /// hierarchy row.
        /// </summary>
        public GridViewRowInfo Add(params object[] values)
        {
            GridViewRowInfo row = this.owner.Templates.Count > 0 ? new GridViewHierarchyRowInfo(this.owner) : new GridViewDataRowInfo(this.owner);
            for (int i = 0; i < values.Length; i++)
            {
                row.Cells[i].Value = values[i];
            }

            this.InsertItem(this.Count, row);
            return row;
        }
    }

    /// <summary>
    /// A view of a template: the master view, or a hierarchy row's view of a child template.
    /// </summary>
    public class GridViewInfo
    {
        public GridViewInfo(GridViewTemplate viewTemplate, GridViewHierarchyRowInfo parentRow)
        {
            this.ViewTemplate = viewTemplate;
            this.ParentRow = parentRow;
            this.TableHeaderRow = new GridViewTableHeaderRowInfo(viewTemplate);
            this.TableHeaderRow.Parent = this.ParentRow;
        }

        public GridViewTemplate ViewTemplate { get; private set; }

        public GridViewHierarchyRowInfo ParentRow { get; private set; }

        public GridViewTableHeaderRowInfo TableHeaderRow { get; private set; }

        /// <summary>
        /// The template's rows that belong to the parent row, only the current page's when paging.
        /// </summary>
        public IList<GridViewRowInfo> DataRows
        {
            get
            {
                IEnumerable<GridViewRowInfo> rows = this.ViewTemplate.Rows;
                if (this.ParentRow != null)
                {
                    object key = this.ParentRow.Cells[this.ParentRow.ViewTemplate.Columns[this.ViewTemplate.ParentColumnName].Index].Value;
                    int childIndex = this.ViewTemplate.Columns[this.ViewTemplate.ChildColumnName].Index;
                    rows = rows.Where(row => object.Equals(row.Cells[childIndex].Value, key));
                }

                if (this.ViewTemplate.EnablePaging)
                {
                    rows = rows.Skip(this.ViewTemplate.PageIndex * this.ViewTemplate.PageSize).Take(this.ViewTemplate.PageSize);
                }

                return rows.ToList();
            }
        }

        public IList<GridViewGroupRowInfo> Groups
        {
            get
            {
                List<GridViewGroupRowInfo> groups = new List<GridViewGroupRowInfo>();
                this.AddDataRows(new List<GridViewRowInfo>(), groups, this.DataRows, 0, this.ParentRow);
                return groups;
            }
        }

        public IList<GridViewRowInfo> Rows
        {
            get
            {
                List<GridViewRowInfo> rows = new List<GridViewRowInfo>();
                IList<GridViewRowInfo> dataRows = this.DataRows;
                rows.Add(this.TableHeaderRow);
                this.AddSummaryRows(rows, this.ViewTemplate.SummaryRowsTop, SystemRowPosition.Top, dataRows);
                this.AddDataRows(rows, new List<GridViewGroupRowInfo>(), dataRows, 0, this.ParentRow);
                this.AddSummaryRows(rows, this.ViewTemplate.SummaryRowsBottom, SystemRowPosition.Bottom, dataRows);
                return rows;
            }
        }

        private void AddSummaryRows(List<GridViewRowInfo> rows, IList<GridViewSummaryRowItem> items, SystemRowPosition position, IList<GridViewRowInfo> dataRows)
        {
            foreach (GridViewSummaryRowItem item in items)
            {
                GridViewSummaryRowInfo summaryRow = new GridViewSummaryRowInfo(this.ViewTemplate, position, item, dataRows);
                summaryRow.Parent = this.ParentRow;
                rows.Add(summaryRow);
            }
        }

        /// <summary>
        /// Groups the rows by the group descriptor of this level, one group row per distinct value
        /// in the order of first appearance, each followed by its rows or its subgroups.
        /// </summary>
        private void AddDataRows(List<GridViewRowInfo> rows, List<GridViewGroupRowInfo> groups, IList<GridViewRowInfo> dataRows, int level, IHierarchicalRow parent)
        {
            if (level == this.ViewTemplate.GroupDescriptors.Count)
            {
                foreach (GridViewRowInfo row in dataRows)
                {
                    row.Parent = parent;
                    rows.Add(row);
                }

                return;
            }

            GridViewDataColumn column = this.ViewTemplate.Columns[this.ViewTemplate.GroupDescriptors[level].PropertyName];
            foreach (IGrouping<object, GridViewRowInfo> group in dataRows.GroupBy(row => row.Cells[column.Index].Value))
            {
                GridViewGroupRowInfo groupRow = new GridViewGroupRowInfo(this.ViewTemplate, column, group.Key);
                groupRow.Parent = parent;
                groups.Add(groupRow);
                rows.Add(groupRow);
                this.AddDataRows(rows, new List<GridViewGroupRowInfo>(), group.ToList(), level + 1, groupRow);
            }
        }
    }

    /// <summary>
    /// Enumerates a view's rows in display order.
    /// </summary>
    public class GridTraverser : IEnumerable<GridViewRowInfo>
    {
        private readonly GridViewInfo view;

        public GridTraverser(GridViewInfo view)
        {
            this.view = view;
        }

        public IEnumerator<GridViewRowInfo> GetEnumerator()
        {
            return this.view.Rows.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    public enum GridAggregateFunction
    {
        Count,
        Sum,
        Min,
        Max,
        Avg
    }

    /// <summary>
    /// One aggregate on a column, formatted with FormatString.
    /// </summary>
    public class GridViewSummaryItem
    {
        public GridViewSummaryItem(string name, string formatString, GridAggregateFunction aggregate)
        {
            this.Name = name;
            this.FormatString = formatString;
            this.Aggregate = aggregate;
        }

        public string Name { get; private set; }

        public string FormatString { get; private set; }

        public GridAggregateFunction Aggregate { get; private set; }

        internal string Evaluate(IList<GridViewRowInfo> rows, GridViewColumn column)
        {
            List<object> values = rows.Select(row => row.Cells[column.Index].Value).Where(value => value != null && !(value is DBNull)).ToList();
            object result = null;
            switch (this.Aggregate)
            {
                case GridAggregateFunction.Count:
                    result = values.Count;
                    break;
                case GridAggregateFunction.Sum:
                    result = values.Sum(value => Convert.ToDecimal(value, CultureInfo.CurrentCulture));
                    break;
                case GridAggregateFunction.Min:
                    result = values.Min();
                    break;
                case GridAggregateFunction.Max:
                    result = values.Max();
                    break;
                case GridAggregateFunction.Avg:
                    result = values.Count == 0 ? (object)null : values.Average(value => Convert.ToDecimal(value, CultureInfo.CurrentCulture));
                    break;
            }

            return string.Format(CultureInfo.CurrentCulture, this.FormatString, result);
        }
    }

    /// <summary>
    /// The summary items of one summary row.
    /// </summary>
    public class GridViewSummaryRowItem : List<GridViewSummaryItem>
    {
    }
}

namespace Telerik.WinControls.Data
{
    /// <summary>
    /// Groups a template's rows by the values of the named column.
    /// </summary>
    public class GroupDescriptor
    {
        public GroupDescriptor(string propertyName)
        {
            this.PropertyName = propertyName;
        }

        public string PropertyName { get; private set; }
    }
}
