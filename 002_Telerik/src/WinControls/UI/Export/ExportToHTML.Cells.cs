/*
 * Builds the HTML cell element for one grid cell, choosing its content from the kind of row and
 * column the cell belongs to. The branches are tried in order, and only the first match sets the
 * value. A header or summary row therefore wins over any column type. While images are off, a
 * sparkline cell falls through to the plain-text branch.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Telerik.WinControls.UI.Export.HTML;

namespace Telerik.WinControls.UI.Export
{
    public partial class ExportToHTML
    {
        /// <summary>
        /// A header cell holds the column's HeaderText, a summary cell its summary text, a
        /// sparkline cell, while ExportImages is on, its image as a PNG data URI, a combo column's
        /// cell its looked-up display value, any other cell its value's text.
        /// </summary>
        private CellElement CreateCellElement(GridViewCellInfo gridCell)
        {
            CellElement htmlCellElement = new CellElement(gridCell.RowInfo is GridViewTableHeaderRowInfo);
            GridViewComboBoxColumn comboColumn = gridCell.ColumnInfo as GridViewComboBoxColumn;
            if (gridCell.RowInfo is GridViewTableHeaderRowInfo)
            {
                htmlCellElement.Value = gridCell.ColumnInfo.HeaderText;
            }
            else if (gridCell.RowInfo is GridViewSummaryRowInfo)
            {
                // The column is cast with as, so a column that is not a GridViewDataColumn reaches
                // GetSummary as null.
                htmlCellElement.Value = ((GridViewSummaryRowInfo)gridCell.RowInfo).GetSummary(gridCell.ColumnInfo as GridViewDataColumn);
            }
            else if (gridCell.ColumnInfo is GridViewSparklineColumn && this.exportImages)
            {
                Image image = this.GetSparkImage(gridCell.RowInfo, gridCell.ColumnInfo);
                // When no image comes back, the cell keeps the Value the new CellElement starts
                // with, because the later branches are not tried.
                if (image != null)
                {
                    using (image)
                    using (MemoryStream stream = new MemoryStream())
                    {
                        image.Save(stream, ImageFormat.Png);
                        // Example: a 100 by 20 image with scale 1.5 gives width 150 and height 30,
                        // and fractions are cut off by the int cast. Only the width and height
                        // attributes change; the PNG bytes are not resized.
                        float imageScale = this.scaleImages ? this.scale : 1;
                        // Turned off so the img markup is written as tags instead of being escaped
                        // into text.
                        htmlCellElement.EscapeHTMLChars = false;
                        htmlCellElement.Value = string.Format("<img src=\"data:image/png;base64,{0}\" width=\"{1}\" height=\"{2}\" alt=\"\" />",
                            Convert.ToBase64String(stream.ToArray()), (int)(image.Width * imageScale), (int)(image.Height * imageScale));
                    }
                }
            }
            else if (comboColumn != null && comboColumn.DisplayMember != null && gridCell.Value != null)
            {
                htmlCellElement.Value = Convert.ToString(comboColumn.GetLookupValue(gridCell.Value));
            }
            else
            {
                // Convert.ToString turns a null value into an empty string.
                htmlCellElement.Value = Convert.ToString(gridCell.Value);
            }

            return htmlCellElement;
        }
    }
}
