/*
 * Holds plain, mutable options for the PDF export: page size and margins in millimetres, the font
 * type, and document metadata. Defaults come from field initializers, and nothing here checks or
 * uses the values.
 */
namespace TelerikData.GridExport
{
    using System.Collections.Generic;
    using Telerik.Apoc.Render.Pdf;

    /// <summary>
    /// Settings of the grid exports.
    /// </summary>
    public class ExportSettings
    {
        /// <summary>
        /// Page and document settings of the PDF export. Sizes are in millimetres: an A4 page
        /// with 20 mm page margins and no header or footer margin by default.
        /// </summary>
        public class PDF
        {
            /// <summary>
            /// The defaults of 210 by 297 are an A4 page in portrait; swapping width and height
            /// gives landscape.
            /// </summary>
            private int pageWidth = 210;
            private int pageHeight = 297;
            /// <summary>
            /// With 20 mm taken from every side, the default page leaves a printable area of 170 by
            /// 257 mm.
            /// </summary>
            private int pageTopMargin = 20;
            private int pageBottomMargin = 20;
            private int pageLeftMargin = 20;
            private int pageRightMargin = 20;
            /// <summary>
            /// The header and footer margins start at zero because they have no initializer.
            /// </summary>
            private int pageHeaderMargin;
            private int pageFooterMargin;
            /// <summary>
            /// This keeps the FontType enum's default value until it is set.
            /// </summary>
            private FontType fontType;
            /// <summary>
            /// All metadata strings start null, and nothing here requires them to be set.
            /// </summary>
            private string author;
            private string title;
            private string subject;
            private string creator;
            private string producer;
            /// <summary>
            /// The keyword list is created once and Keywords has no setter, so it is never null and
            /// callers add to this same list rather than replace it.
            /// </summary>
            private List<string> keywords = new List<string>();

            /// <summary>
            /// The setters store any int as given, with no range check against the page or the
            /// other margins.
            /// </summary>
            public int PageWidth
            {
                get { return this.pageWidth; }
                set { this.pageWidth = value; }
            }

            public int PageHeight
            {
                get { return this.pageHeight; }
                set { this.pageHeight = value; }
            }

            public int PageTopMargin
            {
                get { return this.pageTopMargin; }
                set { this.pageTopMargin = value; }
            }

            public int PageBottomMargin
            {
                get { return this.pageBottomMargin; }
                set { this.pageBottomMargin = value; }
            }

            public int PageLeftMargin
            {
                get { return this.pageLeftMargin; }
                set { this.pageLeftMargin = value; }
            }

            public int PageRightMargin
            {
                get { return this.pageRightMargin; }
                set { this.pageRightMargin = value; }
            }

            public int PageHeaderMargin
            {
                get { return this.pageHeaderMargin; }
                set { this.pageHeaderMargin = value; }
            }

            public int PageFooterMargin
            {
                get { return this.pageFooterMargin; }
                set { this.pageFooterMargin = value; }
            }

            public FontType FontType
            {
                get { return this.fontType; }
                set { this.fontType = value; }
            }

            public string Author
            {
                get { return this.author; }
                set { this.author = value; }
            }

            public string Title
            {
                get { return this.title; }
                set { this.title = value; }
            }

            public string Subject
            {
                get { return this.subject; }
                set { this.subject = value; }
            }

            public string Creator
            {
                get { return this.creator; }
                set { this.creator = value; }
            }

            public string Producer
            {
                get { return this.producer; }
                set { this.producer = value; }
            }

            public List<string> Keywords
            {
                get { return this.keywords; }
            }
        }
    }
}
