/*
 * Reads a tab-separated text file into a grid, then exports that grid to CSV, ExcelML, HTML and
 * PDF files in one folder. The first line supplies the column headers. Every later line becomes a
 * row whose fields are typed as decimal, date or text.
 */
namespace GridExport.Example
{
    using System;
    using System.Globalization;
    using System.IO;
    using Telerik.WinControls.UI;
    using Telerik.WinControls.UI.Export;

    /// <summary>
    /// Fills a grid from a tab-separated file and exports it: GridExport.Example data-file
    /// output-folder.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// WinForms controls expect a single-threaded apartment, so Main is marked STA before the
        /// grid is created.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: GridExport.Example.exe <data file> <output folder>");
                return 2;
            }

            string[] lines = File.ReadAllLines(args[0]);
            RadGridView grid = new RadGridView();
            foreach (string header in lines[0].Split('\t'))
            {
                grid.Columns.Add(new GridViewDataColumn(header));
            }

            for (int i = 1; i < lines.Length; i++)
            {
                string[] texts = lines[i].Split('\t');
                object[] values = new object[texts.Length];
                for (int j = 0; j < texts.Length; j++)
                {
                    decimal number;
                    DateTime date;
                    // A number is tried before a date, so a field that parses both ways, such as
                    // "12", becomes a decimal. Both parses use the current culture, so the same
                    // text can be typed differently on another locale.
                    if (decimal.TryParse(texts[j], NumberStyles.Number, CultureInfo.CurrentCulture, out number))
                    {
                        values[j] = number;
                    }
                    else if (DateTime.TryParse(texts[j], CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
                    {
                        values[j] = date;
                        // A single date anywhere in a column sets the whole column's Excel export
                        // type to Date, and later rows never reset it.
                        grid.Columns[j].ExcelExportType = DisplayFormatType.Date;
                    }
                    else
                    {
                        // Anything that is neither a number nor a date, including an empty field,
                        // is kept as the raw string.
                        values[j] = texts[j];
                    }
                }

                grid.Rows.Add(values);
            }

            // CreateDirectory does nothing if the folder already exists, and the four exports then
            // write fixed file names into it.
            Directory.CreateDirectory(args[1]);
            new ExportToCSV(grid).RunExport(Path.Combine(args[1], "grid.csv"));
            new ExportToExcelML(grid).RunExport(Path.Combine(args[1], "grid.xls"));
            new ExportToHTML(grid).RunExport(Path.Combine(args[1], "grid.htm"));
            new ExportToPDF(grid).RunExport(Path.Combine(args[1], "grid.pdf"));
            Console.WriteLine("Exported {0} rows to {1}", grid.Rows.Count, args[1]);
            return 0;
        }
    }
}
