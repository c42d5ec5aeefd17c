// Stand-in for the columns of the grid control library (GridViewColumn, GridViewDataColumn, the
// combo box, sparkline, row header and indent columns, conditional formatting objects). The
// maker's library cannot be had and no served package provides it.
namespace Telerik.WinControls.UI
{
    using System.Collections;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;

    /// <summary>
    /// The Excel number format that a column's values are exported with.
    /// </summary>
    public enum DisplayFormatType
    {
        General,
        Text,
        Number,
        Percentage,
        Scientific,
        Currency,
        Accounting,
        Date,
        Time,
        DateTime,
        ShortDatePattern,
        LongDatePattern,
        LongTimePattern,
        ShortTimePattern,
        YearMonthPattern,
        GeneralDate
    }

    public class GridViewColumn
    {
        public GridViewColumn(string name)
        {
            this.Name = name;
            this.HeaderText = name;
            this.Width = 100;
            this.IsVisible = true;
            this.TextAlignment = ContentAlignment.MiddleLeft;
        }

        public string Name { get; set; }

        public string HeaderText { get; set; }

        public int Width { get; set; }

        public bool IsVisible { get; set; }

        public ContentAlignment TextAlignment { get; set; }

        public GridViewTemplate OwnerTemplate { get; internal set; }

        public int Index
        {
            get { return this.OwnerTemplate == null ? -1 : this.OwnerTemplate.Columns.IndexOf(this as GridViewDataColumn); }
        }

        /// <summary>
        /// True when a group descriptor of the template names this column.
        /// </summary>
        public bool IsGrouped
        {
            get { return this.OwnerTemplate != null && this.OwnerTemplate.GroupDescriptors.Any(descriptor => descriptor.PropertyName == this.Name); }
        }
    }

    public class GridViewDataColumn : GridViewColumn
    {
        public GridViewDataColumn(string name)
            : base(name)
        {
            this.ExcelExportType = DisplayFormatType.General;
            this.ConditionalFormattingObjectList = new Collection<BaseFormattingObject>();
        }

        public DisplayFormatType ExcelExportType { get; set; }

        public string ExcelExportFormatString { get; set; }

        public Collection<BaseFormattingObject> ConditionalFormattingObjectList { get; private set; }
    }

    /// <summary>
    /// A column whose values are keys into DataSource; DisplayMember names the text shown.
    /// </summary>
    public class GridViewComboBoxColumn : GridViewDataColumn
    {
        public GridViewComboBoxColumn(string name)
            : base(name)
        {
        }

        public IEnumerable DataSource { get; set; }

        public string ValueMember { get; set; }

        public string DisplayMember { get; set; }

        /// <summary>
        /// The DisplayMember of the DataSource item whose ValueMember equals the key, else null.
        /// </summary>
        public object GetLookupValue(object key)
        {
            foreach (object item in this.DataSource)
            {
                PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(item);
                if (object.Equals(properties[this.ValueMember].GetValue(item), key))
                {
                    return properties[this.DisplayMember].GetValue(item);
                }
            }

            return null;
        }
    }

    public class GridViewRowHeaderColumn : GridViewColumn
    {
        public GridViewRowHeaderColumn()
            : base(string.Empty)
        {
        }
    }

    public class GridViewIndentColumn : GridViewColumn
    {
        public GridViewIndentColumn()
            : base(string.Empty)
        {
        }
    }

    /// <summary>
    /// A formatting rule of a column; Evaluate says whether it applies to a row.
    /// </summary>
    public abstract class BaseFormattingObject
    {
        protected BaseFormattingObject()
        {
            this.RowTextAlignment = ContentAlignment.MiddleLeft;
            this.TextAlignment = ContentAlignment.MiddleLeft;
        }

        public bool ApplyToRow { get; set; }

        public Color RowForeColor { get; set; }

        public Color RowBackColor { get; set; }

        public ContentAlignment RowTextAlignment { get; set; }

        public Color CellForeColor { get; set; }

        public Color CellBackColor { get; set; }

        public ContentAlignment TextAlignment { get; set; }

        public abstract bool Evaluate(GridViewRowInfo row, GridViewColumn column);
    }
}
