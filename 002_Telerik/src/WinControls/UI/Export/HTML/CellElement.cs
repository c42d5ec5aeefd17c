/*
 * Models one HTML table cell, rendered as th when it is built as a header cell and as td
 * otherwise. Before the shared ElementBase rendering writes the start tag, AppendAttributes turns
 * the span, alignment and white-space settings into entries in the inherited Attributes and Styles
 * collections, so these properties only take effect when the cell is rendered. The cell text is
 * written next, XML-escaped by default, followed by any child elements and the end tag.
 */
using System;
using System.Text;
using System.Security;
using System.Windows.Forms;

namespace Telerik.WinControls.UI.Export.HTML
{
    public class CellElement : ElementBase
    {
        #region Fields

        /// <summary>
        /// Fixed at construction; it selects the th or td tags and whether the scope attribute is
        /// added.
        /// </summary>
        private bool isHeaderCellElement;
        private string cellvalue;
        /// <summary>
        /// MiddleLeft counts as the default and emits no align or valign attributes unless
        /// alwaysApplyAlign is set.
        /// </summary>
        private System.Drawing.ContentAlignment align = System.Drawing.ContentAlignment.MiddleLeft;
        /// <summary>
        /// Zero or negative values emit no colspan attribute; rowspan follows the same rule.
        /// </summary>
        private int colspan;
        private int rowspan;
        private bool alwaysApplyAlign;
        private CellWhiteSpace cellWhiteSpace;
        /// <summary>
        /// When true, the value passes through SecurityElement.Escape before output; when false,
        /// the value is written as raw markup.
        /// </summary>
        private bool escapeHTMLChars = true;
        
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the value of the element.
        /// </summary>
        /// <value>The value of the cell.</value>
        public string Value
        {
            get { return this.cellvalue; }
            set { this.cellvalue = value; }
        }

        public int Colspan
        {
            get { return this.colspan; }
            set { this.colspan = value; }
        }

        public int Rowspan
        {
            get { return this.rowspan; }
            set { this.rowspan = value; }
        }

        /// <summary>
        /// Write-only; forces align and valign to be written even for MiddleLeft.
        /// </summary>
        public bool AlwaysApplyAlign
        {
            set { this.alwaysApplyAlign = value; }
        }

        public System.Drawing.ContentAlignment Alignment
        {
            get { return this.align; }
            set { this.align = value; }
        }

        /// <summary>
        /// Gets or sets the Cell White Space
        /// </summary>
        public CellWhiteSpace CellWhiteSpace
        {
            get { return this.cellWhiteSpace; }
            set { this.cellWhiteSpace = value; }
        }

        public bool EscapeHTMLChars
        {
            get { return escapeHTMLChars; }
            set { escapeHTMLChars = value; }
        }

        /// <summary>
        /// The {0} placeholder receives the attribute text built by ElementBase.AppendAttributes.
        /// </summary>
        protected override string StartTag
        {
            get
            {
                if (this.isHeaderCellElement)
                {
                    return "<th{0}>";
                }
                else
                {
                    return "<td{0}>";
                }
            }
        }

        protected override string EndTag
        {
            get
            {
                if (this.isHeaderCellElement)
                {
                    return "</th>";
                }
                else
                {
                    return "</td>";
                }
            }
        }

        #endregion

        #region Constructors

        public CellElement(bool isHeaderCell)
        {
            this.isHeaderCellElement = isHeaderCell;
        }

        public CellElement()
            : this(false)
        { }
        #endregion

        #region Methods

        /// <summary>
        /// Entries are written into the element's own Attributes and Styles collections, so they
        /// remain after rendering. With the default AttributesCollection, Add replaces an existing
        /// key, so rendering again does not duplicate attributes.
        /// </summary>
        protected override void AppendAttributes(StringBuilder sb)
        {
            if (this.isHeaderCellElement)
            {
                //for accessibility add scope col (if some one reads the file)
                this.Attributes.Add("scope", "col");
            }

            if (this.colspan > 0)
            {
                this.Attributes.Add("colspan", this.colspan.ToString());
            }

            if (this.rowspan > 0)
            {
                this.Attributes.Add("rowspan", this.rowspan.ToString());
            }

            // Example: TopRight gives align="right" and valign="top". MiddleLeft adds nothing
            // unless AlwaysApplyAlign was set, in which case it gives "left" and "middle".
            if (this.alwaysApplyAlign || this.align != System.Drawing.ContentAlignment.MiddleLeft)
            {
                this.Attributes.Add("align", Utils.GetHorizontalAligment(this.align));
                this.Attributes.Add("valign", Utils.GetVerticalAlignment(this.align));
            }

            if (this.cellWhiteSpace != CellWhiteSpace.Normal)
                this.Styles.Add("white-space", GetHTMLValueForCellWhiteSpace(this.CellWhiteSpace));

            // Must run last, because the base method serializes the collections and writes the
            // start tag.
            base.AppendAttributes(sb);
        }

        protected override void RenderChildElements(StringBuilder sb)
        {
            string cellValue = this.Value;
            // A null or empty value renders as nothing, whether or not escaping is on.
            if (EscapeHTMLChars)
                cellValue = EscapeSpecialHTMLChars(this);
            sb.Append(cellValue);

            base.RenderChildElements(sb);
        }

        #endregion

        #region Public Static Methods

        public static string EscapeSpecialHTMLChars(CellElement cell)
        {
            if (String.IsNullOrEmpty(cell.Value))
                return string.Empty;
            // SecurityElement.Escape replaces <, >, &, the double quote and the apostrophe with
            // XML entities; for example, "a<b" becomes "a&lt;b".
            return SecurityElement.Escape(cell.Value);
        }

        #endregion

        /// <summary>
        /// Returns HTML value of the given CellWhiteSpace setting
        /// </summary>
        /// <param name="cellWhiteSpace"></param>
        /// <returns>HTML value of the given CellWhiteSpace</returns>
        private string GetHTMLValueForCellWhiteSpace(CellWhiteSpace cellWhiteSpace)
        {
            // Normal and any unlisted value both map to "normal"; AppendAttributes never calls
            // this method for Normal.
            switch (cellWhiteSpace)
            {
                case CellWhiteSpace.Normal:
                    return "normal";
                case CellWhiteSpace.NoWrap:
                    return "nowrap";
                case CellWhiteSpace.Pre:
                    return "pre";
                case CellWhiteSpace.PreLine:
                    return "pre-line";
                case CellWhiteSpace.PreWrap:
                    return "pre-wrap";
                default:
                    return "normal";
            }
        }
    }
}
