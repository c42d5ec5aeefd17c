/*
 * Builds CSV text as a small tree: a TableElement renders its RowElements in list order, each row
 * writes its own row delimiter and then its cells, and each CellElement writes its value. Because
 * the delimiter comes before a row rather than after it, a row with a null RowDelimiter adds
 * nothing in front. This lets the first row start the output without a leading break, and no line
 * break trails the last row.
 */
namespace Telerik.WinControls.UI.Export.CSV
{
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// Base for csv elements, which render their text.
    /// </summary>
    public abstract class ElementBase
    {
        public abstract void Render(StringBuilder sb);
    }

    /// <summary>
    /// The rows of a csv file.
    /// </summary>
    public class TableElement : ElementBase
    {
        private List<RowElement> rows = new List<RowElement>();

        public List<RowElement> Rows
        {
            get { return this.rows; }
        }

        public override void Render(StringBuilder sb)
        {
            foreach (RowElement row in this.rows)
            {
                row.Render(sb);
            }
        }
    }

    /// <summary>
    /// A csv row: its row delimiter, when it has one, then its cells joined by the column
    /// delimiter.
    /// </summary>
    public class RowElement : ElementBase
    {
        private List<CellElement> cells = new List<CellElement>();
        private string columnDelimiter;
        private string rowDelimiter;

        public List<CellElement> Cells
        {
            get { return this.cells; }
        }

        public string ColumnDelimiter
        {
            get { return this.columnDelimiter; }
            set { this.columnDelimiter = value; }
        }

        public string RowDelimiter
        {
            get { return this.rowDelimiter; }
            set { this.rowDelimiter = value; }
        }

        public override void Render(StringBuilder sb)
        {
            // A null delimiter is skipped here, and an empty string also adds nothing, so both
            // give the same output.
            if (this.rowDelimiter != null)
            {
                sb.Append(this.rowDelimiter);
            }

            // The column delimiter goes only between cells: three cells give value, delimiter,
            // value, delimiter, value, and a row with no cells renders nothing after its row
            // delimiter.
            for (int i = 0; i < this.cells.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(this.columnDelimiter);
                }

                this.cells[i].Render(sb);
            }
        }
    }

    /// <summary>
    /// A csv field; enclosed in quotes, its inner quotes are doubled.
    /// </summary>
    public class CellElement : ElementBase
    {
        private string value = string.Empty;
        private bool encloseDataWithQuotes = true;

        public string Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        public bool EncloseDataWithQuotes
        {
            get { return this.encloseDataWithQuotes; }
            set { this.encloseDataWithQuotes = value; }
        }

        public override void Render(StringBuilder sb)
        {
            if (this.encloseDataWithQuotes)
            {
                // Example: the value He said "hi" is written as "He said ""hi""". A null Value
                // throws here, because Replace is called on it.
                sb.Append('"').Append(this.value.Replace("\"", "\"\"")).Append('"');
            }
            else
            {
                // Unquoted values are written as they are, so any delimiter or quote inside them
                // is not escaped.
                sb.Append(this.value);
            }
        }
    }
}
