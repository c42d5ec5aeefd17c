/*
 * Renders the whole HTML export document. Through the base class's start and end tags,
 * HtmlExportElement writes a head holding a UTF-8 meta tag and the base style block, then a body
 * holding the table, whose caption comes from the constructor. BaseStylesElement writes one CSS
 * rule per selector and each of its styles as "name: value; ".
 */
#region Usings

using System.Collections;
using System.Collections.Generic;
using System.Text;

#endregion

namespace Telerik.WinControls.UI.Export.HTML
{
    public delegate void HTMLCellFormattingEventHandler(object sender, HTMLCellFormattingEventArgs e);

    public delegate void HTMLTableCaptionFormattingEventHandler(object sender, HTMLTableCaptionFormattingEventArgs e);

    /// <summary>
    /// The html document of an export: its base styles and its table. The rendered document ends
    /// in exactly "&lt;/table&gt;\r\n&lt;/body&gt;\r\n&lt;/html&gt;", the 26 characters that the
    /// export cuts off to stream rows into the open table.
    /// </summary>
    public class HtmlExportElement : ElementBase
    {
        private TableElement table = new TableElement();
        private BaseStylesElement baseStyles = new BaseStylesElement();

        public HtmlExportElement(string caption)
        {
            this.table.Caption = new CaptionElement(caption);
        }

        public TableElement Table
        {
            get { return this.table; }
        }

        public BaseStylesElement BaseStyles
        {
            get { return this.baseStyles; }
        }

        protected override string StartTag
        {
            get { return "<html{0}>"; }
        }

        protected override string EndTag
        {
            get { return "</html>"; }
        }

        protected override void RenderChildElements(StringBuilder sb)
        {
            sb.Append("\r\n<head>\r\n<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />");
            this.baseStyles.Render(sb);
            sb.Append("\r\n</head>\r\n<body>");
            this.table.Render(sb);
            // The body is closed here, but not the html element, which EndTag closes afterward.
            // Changing these line breaks changes the length of the document's fixed tail, which
            // must stay 26 characters.
            sb.Append("\r\n</body>\r\n");
        }
    }

    /// <summary>
    /// A style block mapping selectors, such as "tr", to their style values.
    /// </summary>
    public class BaseStylesElement
    {
        private Dictionary<string, StyleValuesCollection> styleValues = new Dictionary<string, StyleValuesCollection>();

        public Dictionary<string, StyleValuesCollection> StyleValues
        {
            get { return this.styleValues; }
        }

        public void Render(StringBuilder sb)
        {
            sb.Append("\r\n<style type=\"text/css\">");
            foreach (KeyValuePair<string, StyleValuesCollection> selector in this.styleValues)
            {
                // The doubled brace is the format escape for a literal one, so the selector tr
                // gives a new line followed by "tr { ".
                sb.AppendFormat("\r\n{0} {{ ", selector.Key);
                // Entries are read as DictionaryEntry items from the style collection. For
                // example, color mapped to red yields "color: red; ", and with the closing brace
                // the rule becomes "tr { color: red; }".
                foreach (DictionaryEntry style in selector.Value)
                {
                    sb.AppendFormat("{0}: {1}; ", style.Key, style.Value);
                }

                sb.Append("}");
            }

            sb.Append("\r\n</style>");
        }
    }
}
