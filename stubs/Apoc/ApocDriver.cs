// Stand-in for the XSL-FO formatter (ApocDriver and its PDF renderer options), a renderer that
// cannot be had, and no served package renders XSL-FO. It reads the FO and writes a real PDF:
// the page size and margins of the page master, each block as a line, each table row's cell
// texts set in the widths of the table's columns with the cell's font size, on as many pages as
// the rows need, in the standard Helvetica font (no font files), and an Info dictionary from the
// options.
namespace Telerik.Apoc.Render.Pdf
{
    using System.Collections.Generic;

    public enum FontType
    {
        Link,
        Embed,
        Subset
    }

    public class PdfRendererOptions
    {
        private readonly List<string> keywords = new List<string>();

        public FontType FontType { get; set; }

        public string Author { get; set; }

        public string Title { get; set; }

        public string Subject { get; set; }

        public string Creator { get; set; }

        public string Producer { get; set; }

        internal IList<string> Keywords
        {
            get { return this.keywords; }
        }

        public void AddKeyword(string keyword)
        {
            this.keywords.Add(keyword);
        }
    }
}

namespace Telerik.Apoc
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml;
    using Telerik.Apoc.Render.Pdf;

    public class ApocDriver
    {
        private const string FoNamespace = "http://www.w3.org/1999/XSL/Format";

        private readonly List<StringBuilder> pages = new List<StringBuilder>();
        private double top;
        private double bottom;
        private double y;

        private ApocDriver()
        {
            this.Options = new PdfRendererOptions();
        }

        public PdfRendererOptions Options { get; set; }

        public static ApocDriver Make()
        {
            return new ApocDriver();
        }

        /// <summary>
        /// Lays the FO document out on pages and writes them to the stream as a PDF.
        /// </summary>
        public void Render(TextReader inputReader, Stream outputStream)
        {
            XmlDocument fo = new XmlDocument();
            fo.Load(inputReader);
            XmlNamespaceManager names = new XmlNamespaceManager(fo.NameTable);
            names.AddNamespace("fo", FoNamespace);
            XmlElement master = (XmlElement)fo.SelectSingleNode("//fo:simple-page-master", names);
            XmlElement body = (XmlElement)master.SelectSingleNode("fo:region-body", names);
            double width = Length(master.GetAttribute("page-width"), 595.28);
            double height = Length(master.GetAttribute("page-height"), 841.89);
            double left = Length(master.GetAttribute("margin-left"), 0);
            double right = width - Length(master.GetAttribute("margin-right"), 0);
            this.top = height - Length(master.GetAttribute("margin-top"), 0) - Length(body.GetAttribute("margin-top"), 0);
            this.bottom = Length(master.GetAttribute("margin-bottom"), 0) + Length(body.GetAttribute("margin-bottom"), 0);
            this.NewPage();

            foreach (XmlElement element in fo.SelectNodes("//fo:flow/*", names))
            {
                if (element.LocalName == "block")
                {
                    double fontSize = FontSize(element);
                    this.Advance(fontSize * 1.4);
                    this.WriteText(element.InnerText, left, right - left, fontSize);
                    continue;
                }

                List<double> columns = element.SelectNodes("fo:table-column", names).Cast<XmlElement>().Select(column => Length(column.GetAttribute("column-width"), 0)).ToList();
                if (columns.Count == 0 || columns.Contains(0))
                {
                    int count = Math.Max(columns.Count, element.SelectNodes(".//fo:table-row[1]/fo:table-cell", names).Count);
                    columns = Enumerable.Repeat((right - left) / Math.Max(count, 1), count).ToList();
                }

                foreach (XmlElement row in element.SelectNodes(".//fo:table-row", names))
                {
                    List<XmlElement> cells = row.SelectNodes("fo:table-cell", names).Cast<XmlElement>().ToList();
                    this.Advance((cells.Count == 0 ? FontSize(row) : cells.Max(cell => FontSize(cell.FirstChild as XmlElement ?? cell))) * 1.2 + 4);
                    double x = left;
                    int column = 0;
                    foreach (XmlElement cell in cells)
                    {
                        int span = cell.HasAttribute("number-columns-spanned") ? int.Parse(cell.GetAttribute("number-columns-spanned"), CultureInfo.InvariantCulture) : 1;
                        double cellWidth = columns.Skip(column).Take(span).Sum();
                        this.WriteText(cell.InnerText, x, cellWidth, FontSize(cell.FirstChild as XmlElement ?? cell));
                        x += cellWidth;
                        column += span;
                    }
                }
            }

            this.WritePdf(outputStream, width, height);
        }

        /// <summary>
        /// A length such as 210mm, 8.25pt or 100px in points; the default when missing.
        /// </summary>
        private static double Length(string value, double defaultValue)
        {
            Match match = Regex.Match(value ?? string.Empty, @"^\s*([0-9.]+)\s*(mm|cm|in|pt|px|pc)?\s*$");
            if (!match.Success)
            {
                return defaultValue;
            }

            double number = double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            switch (match.Groups[2].Value)
            {
                case "mm":
                    return number * 72 / 25.4;
                case "cm":
                    return number * 72 / 2.54;
                case "in":
                    return number * 72;
                case "px":
                    return number * 0.75;
                case "pc":
                    return number * 12;
                default:
                    return number;
            }
        }

        /// <summary>
        /// The font size of the element or its nearest ancestor that sets one; 10pt otherwise.
        /// </summary>
        private static double FontSize(XmlElement element)
        {
            for (XmlElement current = element; current != null; current = current.ParentNode as XmlElement)
            {
                if (current.HasAttribute("font-size"))
                {
                    return Length(current.GetAttribute("font-size"), 10);
                }
            }

            return 10;
        }

        private static string Number(double value)
        {
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A PDF string: a literal of Latin-1 text, else UTF-16 in hex.
        /// </summary>
        private static string PdfString(string text)
        {
            if (text.Any(c => c > 255))
            {
                return "<FEFF" + string.Concat(text.Select(c => ((int)c).ToString("X4"))) + ">";
            }

            return "(" + text.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)").Replace("\r", "\\r").Replace("\n", "\\n") + ")";
        }

        private void NewPage()
        {
            this.pages.Add(new StringBuilder());
            this.y = this.top;
        }

        /// <summary>
        /// Moves down by a line of the given height, to a new page when it does not fit.
        /// </summary>
        private void Advance(double lineHeight)
        {
            if (this.y - lineHeight < this.bottom && this.y < this.top)
            {
                this.NewPage();
            }

            this.y -= lineHeight;
        }

        /// <summary>
        /// Sets the text on the current line, clipped to its width. Characters outside Latin-1
        /// are written as '?'.
        /// </summary>
        private void WriteText(string text, double x, double width, double fontSize)
        {
            string latin1 = new string(text.Trim().Select(c => c > 255 ? '?' : c).ToArray());
            this.pages[this.pages.Count - 1].AppendFormat(
                "q {0} {1} {2} {3} re W n BT /F1 {4} Tf {5} {6} Td {7} Tj ET Q\n",
                Number(x), Number(this.y), Number(width), Number(fontSize * 1.2 + 4), Number(fontSize), Number(x + 2), Number(this.y + 2 + (fontSize * 0.25)), PdfString(latin1));
        }

        private void WritePdf(Stream outputStream, double width, double height)
        {
            List<string> objects = new List<string>();
            string kids = string.Join(" ", this.pages.Select((page, i) => (5 + (2 * i)) + " 0 R"));
            objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
            objects.Add("<< /Type /Pages /Kids [" + kids + "] /Count " + this.pages.Count + " >>");
            objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
            StringBuilder info = new StringBuilder("<<");
            this.AddInfo(info, "Title", this.Options.Title);
            this.AddInfo(info, "Author", this.Options.Author);
            this.AddInfo(info, "Subject", this.Options.Subject);
            this.AddInfo(info, "Keywords", this.Options.Keywords.Count > 0 ? string.Join(", ", this.Options.Keywords) : null);
            this.AddInfo(info, "Creator", this.Options.Creator);
            this.AddInfo(info, "Producer", this.Options.Producer);
            objects.Add(info.Append(" >>").ToString());
            foreach (StringBuilder page in this.pages)
            {
                objects.Add(string.Format(
                    "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {0} {1}] /Resources << /Font << /F1 3 0 R >> >> /Contents {2} 0 R >>",
                    Number(width), Number(height), objects.Count + 2));
                objects.Add("<< /Length " + page.Length + " >>\nstream\n" + page + "endstream");
            }

            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }

            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
            {
                pdf.Append(offset.ToString("D10", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
            }

            pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R /Info 4 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            byte[] bytes = pdf.ToString().Select(c => (byte)c).ToArray();
            outputStream.Write(bytes, 0, bytes.Length);
        }

        private void AddInfo(StringBuilder info, string key, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                info.Append(" /").Append(key).Append(' ').Append(PdfString(value));
            }
        }
    }
}
