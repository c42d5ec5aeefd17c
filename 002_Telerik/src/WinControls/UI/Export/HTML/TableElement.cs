/*
 * Models an HTML table for the exporter. A TableElement holds an optional caption, col elements
 * and rows, and a RowElement holds its cells, all rendering through ElementBase. Each class
 * supplies a start tag with a {0} slot where attributes belong and an end tag, and may add
 * attributes just before the base appends them. A table renders its caption, then its columns,
 * then its rows, so the caption comes first inside the table and the col elements come before the
 * rows, as HTML expects.
 */
#region Usings

using System.Collections.Generic;
using System.Text;

#endregion

namespace Telerik.WinControls.UI.Export.HTML
{
    /// <summary>
    /// An html table: its caption, columns and rows.
    /// </summary>
    public class TableElement : ElementBase
    {
        #region Fields

        private int borderThickness;
        private CaptionElement caption;
        private List<ColumnElement> columns = new List<ColumnElement>();
        private List<RowElement> rows = new List<RowElement>();

        #endregion

        #region Properties

        public int BorderThickness
        {
            get { return this.borderThickness; }
            set { this.borderThickness = value; }
        }

        /// <summary>
        /// Gets or sets the caption; none is written while it is null.
        /// </summary>
        public CaptionElement Caption
        {
            get { return this.caption; }
            set { this.caption = value; }
        }

        public List<ColumnElement> Columns
        {
            get { return this.columns; }
        }

        public List<RowElement> Rows
        {
            get { return this.rows; }
        }

        protected override string StartTag
        {
            get { return "<table{0}>"; }
        }

        protected override string EndTag
        {
            get { return "</table>"; }
        }

        #endregion

        #region Methods

        protected override void AppendAttributes(StringBuilder sb)
        {
            // Added on every render, so the border attribute is always written; a thickness of 0
            // gives border="0".
            this.Attributes.Add("border", this.borderThickness.ToString());
            base.AppendAttributes(sb);
        }

        protected override void RenderChildElements(StringBuilder sb)
        {
            if (this.caption != null)
            {
                this.caption.Render(sb);
            }

            foreach (ColumnElement column in this.columns)
            {
                column.Render(sb);
            }

            foreach (RowElement row in this.rows)
            {
                row.Render(sb);
            }
        }

        #endregion
    }

    /// <summary>
    /// An html table row.
    /// </summary>
    public class RowElement : ElementBase
    {
        #region Fields

        private ElementsCollection cells;
        private System.Drawing.ContentAlignment align = System.Drawing.ContentAlignment.MiddleLeft;
        private bool alwaysApplyAlign;

        #endregion

        #region Constructors

        public RowElement()
            : this(new ElementsCollection())
        {
        }

        /// <summary>
        /// The same collection is handed to the base as its child elements and kept as Cells, so
        /// the cells added through Cells are the ones rendered inside the tr.
        /// </summary>
        private RowElement(ElementsCollection cells)
            : base(cells, new AttributesCollection(), new StyleValuesCollection())
        {
            this.cells = cells;
        }

        #endregion

        #region Properties

        public ElementsCollection Cells
        {
            get { return this.cells; }
        }

        public bool AlwaysApplyAlign
        {
            set { this.alwaysApplyAlign = value; }
        }

        public System.Drawing.ContentAlignment Alignment
        {
            get { return this.align; }
            set { this.align = value; }
        }

        protected override string StartTag
        {
            get { return "<tr{0}>"; }
        }

        protected override string EndTag
        {
            get { return "</tr>"; }
        }

        #endregion

        /// <summary>
        /// MiddleLeft is treated as the default and omitted unless AlwaysApplyAlign is set.
        /// </summary>
        protected override void AppendAttributes(StringBuilder sb)
        {
            // Example: BottomRight adds both attributes from the Utils helpers, while MiddleLeft
            // with AlwaysApplyAlign unset writes no alignment attributes at all.
            if (this.alwaysApplyAlign || this.align != System.Drawing.ContentAlignment.MiddleLeft)
            {
                this.Attributes.Add("align", Utils.GetHorizontalAligment(this.align));
                this.Attributes.Add("valign", Utils.GetVerticalAlignment(this.align));
            }

            base.AppendAttributes(sb);
        }
    }

    /// <summary>
    /// An html table column: an automatic width, a width in pixels, or a width with its unit.
    /// </summary>
    public class ColumnElement : ElementBase
    {
        /// <summary>
        /// Adds no width style, so this col element is written without a width.
        /// </summary>
        public ColumnElement(bool autoWidth)
        {
        }

        public ColumnElement(int width)
            : this(width, "px")
        {
        }

        public ColumnElement(int width, string unit)
        {
            // The width becomes a style made of the number followed by the unit, so 120 with "px"
            // gives width 120px.
            this.Styles.Add("width", width + unit);
        }

        protected override string StartTag
        {
            get { return "<col{0} />"; }
        }

        protected override string EndTag
        {
            // Empty because the start tag already closes the col element itself.
            get { return string.Empty; }
        }
    }
}
