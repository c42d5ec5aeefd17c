// Stand-in for the XSL-FO formatter (ApocDriver and its PDF renderer options), a renderer that
// cannot be had, and no served package renders XSL-FO. It reads the FO and writes a real PDF:
// the page size and margins of the page master, each block across the page's width, each table
// row's cell texts in the widths of the table's columns (a cell past them in the last column's
// width) with the cell's font size, on as many pages as the rows need, in the standard Helvetica
// font (no font files) and its Windows-1252 encoding, and an Info dictionary from the options.
// Texts are broken into lines that fit, measured with Helvetica's character widths: at spaces,
// and inside a word wider than its cell; a row is as tall as its cell with the most lines.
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

        /// <summary>
        /// Helvetica's widths, in thousandths of the font size, of the Windows-1252 characters
        /// from the space on; 0 where the encoding has none.
        /// </summary>
        private static readonly int[] HelveticaWidths =
        {
            278, 278, 355, 556, 556, 889, 667, 191, 333, 333, 389, 584, 278, 333, 278, 278,
            556, 556, 556, 556, 556, 556, 556, 556, 556, 556, 278, 278, 584, 584, 584, 556,
            1015, 667, 667, 722, 722, 667, 611, 778, 722, 278, 500, 667, 556, 833, 722, 778,
            667, 778, 722, 667, 611, 722, 667, 944, 667, 667, 611, 278, 278, 278, 469, 556,
            333, 556, 556, 500, 556, 556, 278, 556, 556, 222, 222, 500, 222, 833, 556, 556,
            556, 556, 333, 500, 278, 556, 500, 722, 500, 500, 500, 334, 260, 334, 584, 0,
            556, 0, 222, 556, 333, 1000, 556, 556, 333, 1000, 667, 333, 1000, 0, 611, 0,
            0, 222, 222, 333, 333, 350, 556, 1000, 333, 1000, 500, 333, 944, 0, 500, 667,
            278, 333, 556, 556, 556, 556, 260, 556, 333, 737, 370, 556, 584, 333, 737, 333,
            400, 584, 333, 333, 333, 578, 537, 278, 333, 333, 365, 556, 834, 834, 834, 611,
            667, 667, 667, 667, 667, 667, 1000, 722, 667, 667, 667, 667, 278, 278, 278, 278,
            722, 722, 778, 778, 778, 778, 778, 584, 778, 722, 722, 722, 722, 667, 667, 611,
            556, 556, 556, 556, 556, 556, 889, 500, 556, 556, 556, 556, 278, 278, 278, 278,
            556, 556, 556, 556, 556, 556, 556, 584, 611, 556, 556, 556, 556, 500, 556, 500
        };

        private static readonly Encoding WinAnsi = Encoding.GetEncoding(1252, EncoderFallback.ReplacementFallback, DecoderFallback.ReplacementFallback);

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
                    List<string> lines = Lines(element.InnerText, right - left - 4, fontSize);
                    double blockHeight = (lines.Count * fontSize * 1.2) + 4;
                    this.Advance(blockHeight);
                    this.WriteLines(lines, left, right - left, blockHeight, fontSize, fontSize * 1.2);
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
                    List<double> fontSizes = cells.Select(cell => FontSize(cell.FirstChild as XmlElement ?? cell)).ToList();
                    double pitch = fontSizes.DefaultIfEmpty(FontSize(row)).Max() * 1.2;
                    List<double> widths = new List<double>();
                    List<List<string>> texts = new List<List<string>>();
                    int column = 0;
                    foreach (XmlElement cell in cells)
                    {
                        int span = cell.HasAttribute("number-columns-spanned") ? int.Parse(cell.GetAttribute("number-columns-spanned"), CultureInfo.InvariantCulture) : 1;
                        widths.Add(Enumerable.Range(column, span).Sum(i => columns[Math.Min(i, columns.Count - 1)]));
                        texts.Add(Lines(cell.InnerText, widths[widths.Count - 1] - 4, fontSizes[texts.Count]));
                        column += span;
                    }

                    double rowHeight = (texts.Select(lines => lines.Count).DefaultIfEmpty(1).Max() * pitch) + 4;
                    this.Advance(rowHeight);
                    double x = left;
                    for (int i = 0; i < cells.Count; i++)
                    {
                        this.WriteLines(texts[i], x, widths[i], rowHeight, fontSizes[i], pitch);
                        x += widths[i];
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

        /// <summary>
        /// The text in the font's encoding, a character per byte, broken into lines no wider than
        /// the width: at spaces, and inside a word wider than the width.
        /// </summary>
        private static List<string> Lines(string text, double width, double fontSize)
        {
            List<string> lines = new List<string>();
            string line = string.Empty;
            string encoded = new string(WinAnsi.GetBytes(text.Trim()).Select(b => (char)b).ToArray());
            foreach (string word in encoded.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string candidate = line.Length == 0 ? word : line + " " + word;
                if (line.Length > 0 && TextWidth(candidate, fontSize) > width)
                {
                    lines.Add(line);
                    candidate = word;
                }

                while (candidate.Length > 1 && TextWidth(candidate, fontSize) > width)
                {
                    int fit = 1;
                    while (TextWidth(candidate.Substring(0, fit + 1), fontSize) <= width)
                    {
                        fit++;
                    }

                    lines.Add(candidate.Substring(0, fit));
                    candidate = candidate.Substring(fit);
                }

                line = candidate;
            }

            lines.Add(line);
            return lines;
        }

        private static double TextWidth(string text, double fontSize)
        {
            return text.Sum(c => c < 32 ? 0 : HelveticaWidths[c - 32]) * fontSize / 1000;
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
        /// Sets the lines from the top of a box of the width and height on the current line,
        /// clipped to it.
        /// </summary>
        private void WriteLines(IList<string> lines, double x, double width, double height, double fontSize, double pitch)
        {
            StringBuilder page = this.pages[this.pages.Count - 1];
            page.AppendFormat("q {0} {1} {2} {3} re W n BT /F1 {4} Tf\n", Number(x), Number(this.y), Number(width), Number(height), Number(fontSize));
            for (int i = 0; i < lines.Count; i++)
            {
                page.AppendFormat("1 0 0 1 {0} {1} Tm {2} Tj\n", Number(x + 2), Number(this.y + height - 2 - (i * pitch) - (fontSize * 0.95)), PdfString(lines[i]));
            }

            page.Append("ET Q\n");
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
