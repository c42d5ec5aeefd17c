/*
 * Models a SpreadsheetML cell style as four parts (alignment, font, interior and number format),
 * each of which renders only what was set. RenderParts joins their output in a fixed order. That
 * string is both the body of the Style element and the basis of Equals and GetHashCode, so two
 * styles whose parts render alike compare equal and hash alike whatever their Ids. A caller can
 * therefore find an existing matching style instead of adding a duplicate.
 */
namespace Telerik.WinControls.UI.Export.ExcelML
{
    using System.Drawing;
    using System.Globalization;
    using System.Security;
    using System.Text;

    /// <summary>
    /// The member name is written verbatim as ss:Pattern.
    /// </summary>
    public enum InteriorPatternType
    {
        None,
        Solid
    }

    /// <summary>
    /// A cell style. Styles that differ only in their Id are equal, so equal cells share one.
    /// Only the parts that were set are rendered.
    /// </summary>
    public class SingleStyleElement
    {
        /// <summary>
        /// The Id is escaped when written and plays no part in equality.
        /// </summary>
        private string id;
        /// <summary>
        /// All four parts are created here and have no setters, so they are never null and are
        /// edited in place.
        /// </summary>
        private AlignmentStyleElement alignmentElement = new AlignmentStyleElement();
        private FontStyleElement fontStyle = new FontStyleElement();
        private InteriorStyleElement interiorStyle = new InteriorStyleElement();
        private NumberFormatElement numberFormat = new NumberFormatElement();

        public SingleStyleElement(string id)
        {
            this.id = id;
        }

        public string Id
        {
            get { return this.id; }
        }

        public AlignmentStyleElement AlignmentElement
        {
            get { return this.alignmentElement; }
        }

        public FontStyleElement FontStyle
        {
            get { return this.fontStyle; }
        }

        public InteriorStyleElement InteriorStyle
        {
            get { return this.interiorStyle; }
        }

        public NumberFormatElement NumberFormat
        {
            get { return this.numberFormat; }
        }

        public void Render(StringBuilder sb)
        {
            sb.AppendFormat("<Style ss:ID=\"{0}\">", SecurityElement.Escape(this.id)).Append(this.RenderParts()).Append("</Style>");
        }

        public override bool Equals(object obj)
        {
            SingleStyleElement other = obj as SingleStyleElement;
            // Equality compares rendered text, so settings that render nothing count as equal; a
            // font Size of -1 and one of 0 both omit ss:Size. Each call renders both styles again.
            return other != null && other.RenderParts() == this.RenderParts();
        }

        public override int GetHashCode()
        {
            // The hash comes from the same string as Equals, which keeps the two consistent.
            // Because the parts are mutable, a style edited after being placed in a hash-based
            // collection may no longer be found there.
            return this.RenderParts().GetHashCode();
        }

        private string RenderParts()
        {
            StringBuilder sb = new StringBuilder();
            // Changing this order changes the rendered output and the equality key together.
            this.alignmentElement.Render(sb);
            this.fontStyle.Render(sb);
            this.interiorStyle.Render(sb);
            this.numberFormat.Render(sb);
            return sb.ToString();
        }
    }

    public class AlignmentStyleElement
    {
        public HorizontalAlignmentType HorizontalAlignment { get; set; }

        public VerticalAlignmentType VerticalAlignment { get; set; }

        internal void Render(StringBuilder sb)
        {
            // Once either axis is set, both attributes are written, so Left with Automatic gives
            // ss:Horizontal="Left" ss:Vertical="Automatic".
            if (this.HorizontalAlignment == HorizontalAlignmentType.Automatic && this.VerticalAlignment == VerticalAlignmentType.Automatic)
            {
                return;
            }

            sb.AppendFormat("<Alignment ss:Horizontal=\"{0}\" ss:Vertical=\"{1}\"/>", this.HorizontalAlignment, this.VerticalAlignment);
        }
    }

    public class FontStyleElement
    {
        /// <summary>
        /// An empty color means unset; the default Color value is Color.Empty.
        /// </summary>
        public Color Color { get; set; }

        public float Size { get; set; }

        public bool Bold { get; set; }

        public bool Italic { get; set; }

        public bool Underline { get; set; }

        public string FontName { get; set; }

        internal void Render(StringBuilder sb)
        {
            // A Size of zero or less counts as unset, just like an empty color, false flags and a
            // null font name.
            if (this.Color.IsEmpty && this.Size <= 0 && !this.Bold && !this.Italic && !this.Underline && this.FontName == null)
            {
                return;
            }

            sb.Append("<Font");
            if (this.FontName != null)
            {
                sb.AppendFormat(" ss:FontName=\"{0}\"", SecurityElement.Escape(this.FontName));
            }

            if (this.Size > 0)
            {
                // Invariant culture keeps the decimal point, so 10.5 is written as "10.5" on every
                // locale.
                sb.AppendFormat(" ss:Size=\"{0}\"", this.Size.ToString(CultureInfo.InvariantCulture));
            }

            if (!this.Color.IsEmpty)
            {
                sb.AppendFormat(" ss:Color=\"{0}\"", Utils.ColorToHex(this.Color));
            }

            sb.Append(this.Bold ? " ss:Bold=\"1\"" : string.Empty).Append(this.Italic ? " ss:Italic=\"1\"" : string.Empty);
            sb.Append(this.Underline ? " ss:Underline=\"Single\"" : string.Empty).Append("/>");
        }
    }

    public class InteriorStyleElement
    {
        public Color Color { get; set; }

        public InteriorPatternType Pattern { get; set; }

        internal void Render(StringBuilder sb)
        {
            if (this.Color.IsEmpty && this.Pattern == InteriorPatternType.None)
            {
                return;
            }

            sb.Append("<Interior");
            if (!this.Color.IsEmpty)
            {
                sb.AppendFormat(" ss:Color=\"{0}\"", Utils.ColorToHex(this.Color));
            }

            // Pattern is always written once the tag is written, so a color set with Pattern None
            // gives ss:Pattern="None".
            sb.AppendFormat(" ss:Pattern=\"{0}\"/>", this.Pattern);
        }
    }

    /// <summary>
    /// The column's ExcelExportFormatString when it has one, else the Excel name of its
    /// DisplayFormatType; General writes none.
    /// </summary>
    public class NumberFormatElement
    {
        public DisplayFormatType FormatType { get; set; }

        public string FormatString { get; set; }

        internal void Render(StringBuilder sb)
        {
            // A non-empty FormatString wins over FormatType, so "0.00" with Currency writes
            // "0.00". An empty string counts as unset.
            string format = string.IsNullOrEmpty(this.FormatString) ? GetExcelFormat(this.FormatType) : this.FormatString;
            // A null format writes no NumberFormat tag at all.
            if (format != null)
            {
                sb.AppendFormat("<NumberFormat ss:Format=\"{0}\"/>", SecurityElement.Escape(format));
            }
        }

        private static string GetExcelFormat(DisplayFormatType formatType)
        {
            switch (formatType)
            {
                case DisplayFormatType.Text:
                    return "@";
                case DisplayFormatType.Number:
                    return "Standard";
                case DisplayFormatType.Percentage:
                    return "Percent";
                case DisplayFormatType.Scientific:
                    return "Scientific";
                case DisplayFormatType.Currency:
                    return "Currency";
                case DisplayFormatType.Accounting:
                    // Accounting uses an explicit format code: "_)" pads positive numbers by the
                    // width of a parenthesis so they line up with negatives shown in parentheses.
                    return "#,##0.00_);(#,##0.00)";
                case DisplayFormatType.Date:
                case DisplayFormatType.ShortDatePattern:
                    return "Short Date";
                case DisplayFormatType.LongDatePattern:
                    return "Long Date";
                case DisplayFormatType.Time:
                case DisplayFormatType.LongTimePattern:
                    return "Long Time";
                case DisplayFormatType.ShortTimePattern:
                    return "Short Time";
                case DisplayFormatType.YearMonthPattern:
                    // An explicit code is used here: the full month name followed by a four-digit
                    // year.
                    return "mmmm yyyy";
                case DisplayFormatType.DateTime:
                case DisplayFormatType.GeneralDate:
                    return "General Date";
                // General, and any value not listed above, falls through to null and writes no
                // format.
                default:
                    return null;
            }
        }
    }
}
