/*
 * Builds SpreadsheetML markup as a tree rendered into one StringBuilder: a worksheet renders its
 * table, the table renders its columns and then its rows, each row renders its cells, and each
 * cell renders its Data. ElementBase writes the tag, its escaped attributes and the end tag.
 * Subclasses add their attributes in Render before calling the base and supply children through
 * RenderChildElements. WorkBookElement only holds the shared style list and the worksheets and has
 * no rendering of its own.
 */
namespace Telerik.WinControls.UI.Export.ExcelML
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Security;
    using System.Text;
    using Telerik.WinControls.UI.Export.HTML;

    /// <summary>
    /// The SpreadsheetML data type of a cell.
    /// </summary>
    public enum DataType
    {
        /// <summary>
        /// DataElement writes these names verbatim as ss:Type, so they must stay spelled as the
        /// SpreadsheetML type names. Empty is never written, because DataElement returns before
        /// writing anything for it.
        /// </summary>
        String,
        Number,
        DateTime,
        Boolean,
        Empty
    }

    /// <summary>
    /// Base for SpreadsheetML elements: renders the tag with its ss: attributes, then its
    /// children, then the end tag.
    /// </summary>
    public abstract class ElementBase
    {
        private AttributesCollection attributes = new AttributesCollection();

        public IAttributesCollection Attributes
        {
            get { return this.attributes; }
        }

        protected abstract string TagName { get; }

        public virtual void Render(StringBuilder sb)
        {
            sb.Append('<').Append(this.TagName);
            foreach (DictionaryEntry attribute in this.attributes)
            {
                // Every value is cast to string, so a value of any other type throws
                // InvalidCastException. Keys are written unescaped, but values are escaped, so a
                // sheet named A&B gives ss:Name="A&amp;B".
                sb.AppendFormat(" {0}=\"{1}\"", attribute.Key, SecurityElement.Escape((string)attribute.Value));
            }

            // The element always gets an explicit end tag, even with no children, so a bare column
            // renders as <Column></Column>.
            sb.Append('>');
            this.RenderChildElements(sb);
            sb.Append("</").Append(this.TagName).Append('>');
        }

        protected virtual void RenderChildElements(StringBuilder sb)
        {
        }
    }

    /// <summary>
    /// The styles and worksheets of a workbook.
    /// </summary>
    public class WorkBookElement
    {
        private List<SingleStyleElement> styles = new List<SingleStyleElement>();
        private List<WorksheetElement> worksheets = new List<WorksheetElement>();

        public List<SingleStyleElement> Styles
        {
            get { return this.styles; }
        }

        public List<WorksheetElement> Worksheets
        {
            get { return this.worksheets; }
        }
    }

    /// <summary>
    /// A worksheet; its rendering ends in exactly "&lt;/Table&gt;&lt;/Worksheet&gt;".
    /// </summary>
    public class WorksheetElement : ElementBase
    {
        private string name;
        private TableElement table;

        public WorksheetElement(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public TableElement Table
        {
            get { return this.table; }
            set { this.table = value; }
        }

        protected override string TagName
        {
            get { return "Worksheet"; }
        }

        public override void Render(StringBuilder sb)
        {
            // ss:Name is added at render time, so a Name changed after construction is the one
            // written.
            this.Attributes.Add("ss:Name", this.name);
            base.Render(sb);
        }

        protected override void RenderChildElements(StringBuilder sb)
        {
            // Table starts null and is dereferenced here, so it must be set before the worksheet
            // is rendered.
            this.table.Render(sb);
        }
    }

    public class TableElement : ElementBase
    {
        /// <summary>
        /// This back-reference lets code that holds only the table reach the workbook's shared
        /// style list.
        /// </summary>
        private WorkBookElement workbook;
        private List<ColumnElement> columns = new List<ColumnElement>();
        private List<RowElement> rows = new List<RowElement>();

        public TableElement(WorkBookElement workbook)
        {
            this.workbook = workbook;
        }

        public WorkBookElement Workbook
        {
            get { return this.workbook; }
        }

        public List<ColumnElement> Columns
        {
            get { return this.columns; }
        }

        public List<RowElement> Rows
        {
            get { return this.rows; }
        }

        protected override string TagName
        {
            get { return "Table"; }
        }

        protected override void RenderChildElements(StringBuilder sb)
        {
            // All Column elements are written before any Row, which is the order SpreadsheetML
            // expects inside Table.
            foreach (ColumnElement column in this.columns)
            {
                column.Render(sb);
            }

            foreach (RowElement row in this.rows)
            {
                row.Render(sb);
            }
        }
    }

    public class ColumnElement : ElementBase
    {
        protected override string TagName
        {
            get { return "Column"; }
        }
    }

    public class RowElement : ElementBase
    {
        private List<CellElement> cells = new List<CellElement>();

        public List<CellElement> Cells
        {
            get { return this.cells; }
        }

        protected override string TagName
        {
            get { return "Row"; }
        }

        protected override void RenderChildElements(StringBuilder sb)
        {
            foreach (CellElement cell in this.cells)
            {
                cell.Render(sb);
            }
        }
    }

    /// <summary>
    /// A cell with its style, the columns it merges across and its data.
    /// </summary>
    public class CellElement : ElementBase
    {
        /// <summary>
        /// Data is created with the cell and has no setter, so it is never null and callers edit it
        /// in place.
        /// </summary>
        private DataElement data = new DataElement();
        /// <summary>
        /// Zero means an ordinary cell; a value of 2 writes ss:MergeAcross="2", so the cell spans
        /// itself and the next two columns.
        /// </summary>
        private int mergeAcross;
        private string styleValue;

        public DataElement Data
        {
            get { return this.data; }
        }

        public int MergeAcross
        {
            get { return this.mergeAcross; }
            set { this.mergeAcross = value; }
        }

        public string StyleValue
        {
            get { return this.styleValue; }
            set { this.styleValue = value; }
        }

        protected override string TagName
        {
            get { return "Cell"; }
        }

        public override void Render(StringBuilder sb)
        {
            // A null style writes no ss:StyleID, leaving the cell without a style reference.
            if (this.styleValue != null)
            {
                this.Attributes.Add("ss:StyleID", this.styleValue);
            }

            if (this.mergeAcross > 0)
            {
                // Invariant culture keeps the count in plain ASCII digits whatever the locale.
                this.Attributes.Add("ss:MergeAcross", this.mergeAcross.ToString(CultureInfo.InvariantCulture));
            }

            base.Render(sb);
        }

        protected override void RenderChildElements(StringBuilder sb)
        {
            this.data.Render(sb);
        }
    }

    /// <summary>
    /// The value of a cell: numbers and dates in invariant form, booleans as 1 or 0, text
    /// escaped for XML. An Empty or null item writes nothing.
    /// </summary>
    public class DataElement
    {
        private object dataItem;
        /// <summary>
        /// The type defaults to String, so an item whose type is never set is written as escaped
        /// text.
        /// </summary>
        private DataType dataType = DataType.String;

        public object DataItem
        {
            get { return this.dataItem; }
            set { this.dataItem = value; }
        }

        public DataType DataType
        {
            get { return this.dataType; }
            set { this.dataType = value; }
        }

        public void Render(StringBuilder sb)
        {
            // With nothing to write, the enclosing cell renders as <Cell></Cell>.
            if (this.dataItem == null || this.dataType == DataType.Empty)
            {
                return;
            }

            string text;
            switch (this.dataType)
            {
                case DataType.Number:
                    // The item is converted with the current culture and written in round-trip "R"
                    // form with the invariant culture, so 1234.5 always becomes "1234.5" with a
                    // dot. A decimal with more digits than a double holds is rounded here.
                    text = Convert.ToDouble(this.dataItem, CultureInfo.CurrentCulture).ToString("R", CultureInfo.InvariantCulture);
                    break;
                case DataType.DateTime:
                    // This fixed pattern keeps whole seconds only, dropping fractions and any
                    // offset, and always uses invariant digits.
                    text = Convert.ToDateTime(this.dataItem, CultureInfo.CurrentCulture).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                    break;
                case DataType.Boolean:
                    // SpreadsheetML booleans are written as 1 or 0, not as True or False.
                    text = Convert.ToBoolean(this.dataItem, CultureInfo.CurrentCulture) ? "1" : "0";
                    break;
                default:
                    // Text is escaped for XML, so "a<b" is written as "a&lt;b".
                    text = SecurityElement.Escape(Convert.ToString(this.dataItem, CultureInfo.CurrentCulture));
                    break;
            }

            // The enum member's name becomes ss:Type, for example ss:Type="Number".
            sb.AppendFormat("<Data ss:Type=\"{0}\">{1}</Data>", this.dataType, text);
        }
    }
}
