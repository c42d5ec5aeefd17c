/*
 * Builds the grids the export tests run on: a flat three-column grid and a two-level order grid.
 * It also makes a private folder for each export's output. Rows are added by position, so each
 * value array must follow the column order.
 */
namespace Tests
{
    using System;
    using System.IO;
    using Telerik.WinControls.UI;

    /// <summary>
    /// Grids filled as a host fills them.
    /// </summary>
    internal static class Grids
    {
        /// <summary>
        /// Adds the Name, Amount and Date columns, then one row per array; called with no arrays it
        /// gives a grid with headers and no rows.
        /// </summary>
        public static RadGridView Create(params object[][] rows)
        {
            RadGridView grid = new RadGridView();
            grid.Columns.Add(new GridViewDataColumn("Name"));
            grid.Columns.Add(new GridViewDataColumn("Amount"));
            grid.Columns.Add(new GridViewDataColumn("Date"));
            foreach (object[] row in rows)
            {
                grid.Rows.Add(row);
            }

            return grid;
        }

        /// <summary>
        /// Three rows whose first cells, Ann, Bob and Cy, are distinct, which the HTML tests rely
        /// on to pick out rows by XPath.
        /// </summary>
        public static RadGridView Sample()
        {
            return Create(
                new object[] { "Ann", 10.5m, new DateTime(2024, 1, 2) },
                new object[] { "Bob", 20m, new DateTime(2024, 3, 4) },
                new object[] { "Cy", 3m, new DateTime(2024, 5, 6) });
        }

        /// <summary>
        /// A grid of orders, each with a child view of its items and one of its notes.
        /// </summary>
        public static RadGridView WithChildTemplate()
        {
            // Each child row belongs to the master row whose Id equals the child's Order value; a
            // hierarchy row's Views follow the order the templates were added, items at index 0
            // and notes at index 1.
            RadGridView grid = new RadGridView();
            GridViewTemplate items = new GridViewTemplate();
            items.Columns.Add(new GridViewDataColumn("Order"));
            items.Columns.Add(new GridViewDataColumn("Item"));
            items.ParentColumnName = "Id";
            items.ChildColumnName = "Order";
            grid.MasterTemplate.Templates.Add(items);
            GridViewTemplate notes = new GridViewTemplate();
            notes.Columns.Add(new GridViewDataColumn("Order"));
            notes.Columns.Add(new GridViewDataColumn("Note"));
            notes.ParentColumnName = "Id";
            notes.ChildColumnName = "Order";
            grid.MasterTemplate.Templates.Add(notes);
            grid.Columns.Add(new GridViewDataColumn("Id"));
            grid.Columns.Add(new GridViewDataColumn("Customer"));
            grid.Rows.Add(1, "Ann");
            grid.Rows.Add(2, "Bob");
            // Order 1 gets the items pen and pad plus the note rush; order 2 gets ink and no note,
            // which the hierarchy tests use to tell the two views apart.
            items.Rows.Add(1, "pen");
            items.Rows.Add(2, "ink");
            items.Rows.Add(1, "pad");
            notes.Rows.Add(1, "rush");
            return grid;
        }

        /// <summary>
        /// Each call makes a new randomly named folder under the temp path and returns a path
        /// inside it without creating the file, so an export never meets files from other tests or
        /// runs.
        /// </summary>
        public static string TempFile(string name)
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, name);
        }
    }
}
