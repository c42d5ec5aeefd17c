/*
 * Static helpers shared by the grid exporters. One group maps ContentAlignment and HorizontalAlign
 * values to HTML alignment words or ExcelML alignment types. Another finds an element's effective
 * back color by climbing to an opaque, filled ancestor and blending its gradient into one color,
 * and formats colors as #RRGGBB. Row helpers compute export indentation and measure a row's height
 * by temporarily creating, measuring and then releasing row and cell elements. BaseCell builds a
 * detached sample data cell with the grid's default look.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using Telerik.WinControls.UI;
using Telerik.WinControls.Data;
using Telerik.WinControls;
using System.Windows.Forms.VisualStyles;
using System.Windows.Forms;
using ContentAlignment = System.Drawing.ContentAlignment;

namespace Telerik.WinControls.UI.Export
{
    #region Utils
    public class Utils
    {
        #region Statics

        /// <summary>
        /// Gets the vertical alignment
        /// </summary>
        /// <param name="alignment">The alignment.</param>
        /// <returns></returns>
        public static string GetVerticalAlignment(ContentAlignment alignment)
        {
            // The empty string remains the result for any value outside the nine named members.
            string value = string.Empty;
            switch (alignment)
            {
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.MiddleRight:
                    value = "middle";
                    break;

                case ContentAlignment.BottomLeft:
                case ContentAlignment.BottomCenter:
                case ContentAlignment.BottomRight:
                    value = "bottom";
                    break;

                case ContentAlignment.TopLeft:
                case ContentAlignment.TopCenter:
                case ContentAlignment.TopRight:
                    value = "top";
                    break;
            }

            return value;
        }
        
        /// <summary>
        /// Gets the horizontal alignment
        /// </summary>
        /// <param name="alignment">The alignment.</param>
        /// <returns></returns>
        public static string GetHorizontalAligment(ContentAlignment alignment)
        {
            // As in the vertical mapping, any value outside the nine named members falls through
            // to an empty string.
            string value = string.Empty;
            switch (alignment)
            {
                case ContentAlignment.TopLeft:
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.BottomLeft:
                    value = "left";
                    break;

                case ContentAlignment.TopCenter:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.BottomCenter:
                    value = "center";
                    break;

                case ContentAlignment.TopRight:
                case ContentAlignment.MiddleRight:
                case ContentAlignment.BottomRight:
                    value = "right";
                    break;
            }

            return value;
        }

        public static ExcelML.HorizontalAlignmentType ConvertHorizontalAlign(HorizontalAlign horizontalAlign)
        {
            // Only Center, Left and Right map to specific ExcelML types; every other
            // HorizontalAlign value becomes Automatic.
            ExcelML.HorizontalAlignmentType ret = ExcelML.HorizontalAlignmentType.Automatic;
            switch (horizontalAlign)
            {
                case HorizontalAlign.Center:
                    ret = ExcelML.HorizontalAlignmentType.Center;
                    break;
                case HorizontalAlign.Left:
                    ret = ExcelML.HorizontalAlignmentType.Left;
                    break;
                case HorizontalAlign.Right:
                    ret = ExcelML.HorizontalAlignmentType.Right;
                    break;
                default:
                    ret = ExcelML.HorizontalAlignmentType.Automatic;
                    break;
            }
            return ret;
        }

        public static ExcelML.HorizontalAlignmentType ConvertContentAligmentH(ContentAlignment alignment)
        {
            // Takes the horizontal part of a ContentAlignment; for example, BottomCenter gives
            // Center. Values outside the nine members stay Automatic.
            ExcelML.HorizontalAlignmentType ret = ExcelML.HorizontalAlignmentType.Automatic;
            if (alignment == ContentAlignment.BottomCenter || alignment == ContentAlignment.MiddleCenter ||
                alignment == ContentAlignment.TopCenter)
            {
                ret = ExcelML.HorizontalAlignmentType.Center;
            }
            else if (alignment == ContentAlignment.BottomLeft || alignment == ContentAlignment.MiddleLeft ||
                alignment == ContentAlignment.TopLeft)
            {
                ret = ExcelML.HorizontalAlignmentType.Left;
            }
            else if (alignment == ContentAlignment.BottomRight || alignment == ContentAlignment.MiddleRight ||
                alignment == ContentAlignment.TopRight)
            {
                ret = ExcelML.HorizontalAlignmentType.Right;
            }
            return ret;
        }
        public static ExcelML.VerticalAlignmentType ConvertContentAligmentV(ContentAlignment alignment)
        {
            // Takes the vertical part; the Middle members map to Center, so MiddleLeft gives
            // Center and TopRight gives Top.
            ExcelML.VerticalAlignmentType ret = ExcelML.VerticalAlignmentType.Automatic;
            if (alignment == ContentAlignment.BottomCenter || alignment == ContentAlignment.BottomLeft|| alignment == ContentAlignment.BottomRight)
            {
                ret = ExcelML.VerticalAlignmentType.Bottom;
            }
            else if (alignment == ContentAlignment.MiddleCenter || alignment == ContentAlignment.MiddleLeft||alignment == ContentAlignment.MiddleRight)
            {
                ret = ExcelML.VerticalAlignmentType.Center;
            }
            else if (alignment == ContentAlignment.TopCenter || alignment == ContentAlignment.TopLeft||alignment == ContentAlignment.TopRight)
            {
                ret = ExcelML.VerticalAlignmentType.Top;
            }
            return ret;
        }

        [Obsolete("This method is deprecated. Use TelerikHelper.ColorMixer instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Color ColorMixer(params Color[] colors)
        {
            // Forwards unchanged to TelerikHelper.ColorMixer.
            return TelerikHelper.ColorMixer(colors);
        }

        [Obsolete("This method is deprecated. Use TelerikHelper.ColorMixer instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Color ColorMixer(GradientStyles gradientStyle, int numberOfColors,
            float gradientPercent, float gradientPercent2, params Color[] colors)
        {
            return TelerikHelper.ColorMixer(gradientStyle, numberOfColors,
            gradientPercent, gradientPercent2, colors);
        }

        public static Color GetBackColor(LightVisualElement element)
        {
            RadElement currentElement = element;
            // The element's own fill is used when its alpha is at least 200 and fill is drawn.
            // Ancestors must be strictly above 200, so an ancestor with alpha exactly 200 is
            // passed over, while the element itself at 200 is kept.
            if (element.BackColor.A < 200 || !element.DrawFill)
            {
                // Climbs to the first LightVisualElement ancestor with an opaque, drawn fill; if
                // none matches, the loop ends on the root element.
                while (currentElement.Parent != null)
                {
                    currentElement = currentElement.Parent;
                    if (currentElement is LightVisualElement &&
                        ((LightVisualElement)currentElement).BackColor.A > 200 &&
                        ((LightVisualElement)currentElement).DrawFill)
                    {
                        break;
                    }
                }
            }
            // The walk can stop on an element that is not a LightVisualElement, such as a root
            // reached without a match; the element itself is then used.
            LightVisualElement lightVisualElement = currentElement as LightVisualElement ?? element;
            // Blends the chosen element's four back colors, using its gradient style, color count
            // and two percentages, into one color, so the export gets a single solid background.
            return TelerikHelper.ColorMixer(lightVisualElement.GradientStyle,
                lightVisualElement.NumberOfColors,
                lightVisualElement.GradientPercentage,
                lightVisualElement.GradientPercentage2,
                lightVisualElement.BackColor,
                lightVisualElement.BackColor2,
                lightVisualElement.BackColor3,
                lightVisualElement.BackColor4);
        }

        /// <summary>
        /// Converts the Color object to string representation of the color in form #RRGGBB
        /// </summary>
        /// <param name="color">The color to convert</param>
        /// <returns></returns>
        public static string ColorToHex(Color color)
        {
            // X8 prints all 32 bits of the ARGB integer; for example, Color.FromArgb(255, 0x12,
            // 0x34, 0x56) gives "0xFF123456". Its last six digits become "#123456", so the alpha
            // channel is dropped.
            string hex = String.Format("0x{0:X8}", color.ToArgb());

            hex = "#" + hex.Substring(hex.Length - 6, 6);
            return hex;
        }

        public static bool CheckSourceOfVisualSettings(RadElement element)
        {
            RadProperty backgroundColorProperty = element.GetRegisteredRadProperty("BackColor");
            RadProperty foregroundColorProperty = element.GetRegisteredRadProperty("ForeColor");
            // Returns true only when neither BackColor nor ForeColor was set locally on the
            // element, so both colors come from a non-local value source.
            if (element.GetValueSource(backgroundColorProperty) != ValueSource.Local && element.GetValueSource(foregroundColorProperty) != ValueSource.Local)
            {
                return true;
            }
            return false;
        }

        public static int GetRowExportIndent(GridViewRowInfo gridViewRowInfo)
        {
            // Starts at -1 so that the first counted ancestor yields 0. Ancestors whose exact type
            // is GridViewGroupRowInfo are not counted, so grouping adds no indent. Example: three
            // other ancestors give 2, and no ancestors give -1, which is returned as 0.
            int rowIndent = -1;
            IHierarchicalRow parentRow = gridViewRowInfo.Parent;
            while (parentRow != null)
            {
                if (parentRow.GetType() != typeof(GridViewGroupRowInfo))
                {
                    rowIndent++;
                }
                parentRow = parentRow.Parent;
            }
            if (rowIndent >= 0)
            {
                return rowIndent;
            }

            return 0;
        }

        public static void ReleaseRowElement(RadGridView radGridView, RowElementProvider rowProvider, GridRowElement rowElement)
        {
            // The temporary row is removed from the table's children before it is handed back to
            // the provider's cache and detached.
            radGridView.TableElement.Children.Remove(rowElement);

            rowProvider.CacheElement(rowElement);
            rowElement.Detach();
            rowElement.ResumeLayout(false);
        }

        public static void ReleaseCellElement(CellElementProvider cellProvider, GridRowElement rowElement, GridCellElement cell)
        {
            rowElement.Children.Remove(cell);

            // Virtualized cells go back to the cell provider for reuse; any other cell is
            // disposed.
            GridVirtualizedCellElement gridVirtualizedCellElement = cell as GridVirtualizedCellElement;
            if (gridVirtualizedCellElement != null)
            {
                cellProvider.CacheElement(gridVirtualizedCellElement);
                gridVirtualizedCellElement.Detach();
                
            }
            else
            {
                cell.Dispose();
            }
        }

        public static double GetRowHeight(RadGridView radGridView, RowElementProvider rowProvider,
            CellElementProvider cellProvider, GridViewRowInfo gridViewRowInfo)
        {
            double rowHeight = 0;
            // With AutoSizeRows, the height comes from measuring real cells; otherwise only the
            // provider's size at the end is used.
            if (radGridView.AutoSizeRows)
            {
                // The temporary row is initialized with the table element and the row info, then
                // added to TableElement so its cells are measured inside the element tree.
                GridRowElement tempRow = rowProvider.GetElement(gridViewRowInfo, null) as GridRowElement;
                tempRow.InitializeRowView(radGridView.TableElement);
           
                tempRow.Initialize(gridViewRowInfo);
                radGridView.TableElement.Children.Add(tempRow);

                foreach (GridViewColumn column in tempRow.ViewTemplate.Columns)
                {
                    // Row header and indent columns are skipped and do not affect the height.
                    if (!(column is GridViewRowHeaderColumn) && !(column is GridViewIndentColumn))
                    {
                        GridCellElement tempCell = cellProvider.GetElement(column, tempRow) as GridCellElement;
                        tempRow.Children.Add(tempCell);
                        tempCell.Initialize(column, tempRow);
                        // Before measuring, the cell's content and info are refreshed, header
                        // cells update their sort arrow state, and the layout is reset, so the
                        // measured size reflects the current cell content.
                        tempCell.SetContent();

                        tempCell.UpdateInfo();
                        GridHeaderCellElement header = tempCell as GridHeaderCellElement;
                        if (header != null)
                        {
                            header.UpdateArrowState();
                        }
                        tempCell.ResetLayout(true);

                        // Keeps the tallest cell. Each cell is released right after it is
                        // measured, so at most one temporary cell is attached to the row at a
                        // time.
                        rowHeight = Math.Max(rowHeight, GetCellDesiredSize(tempCell).Height);
                        ReleaseCellElement(cellProvider, tempRow, tempCell);
                    }
                }

                ReleaseRowElement(radGridView, rowProvider, tempRow);
            }
            // The result never falls below the provider's size for the row. For example, cells
            // measuring 18 and 40 with a provider size of 24 give 40; without AutoSizeRows the
            // result is 24.
            rowHeight = Math.Max(rowHeight, radGridView.TableElement.RowScroller.ElementProvider.GetElementSize(gridViewRowInfo).Height);
            
            return rowHeight;
            
        }

        public static SizeF GetCellDesiredSize(GridCellElement cell)
        {
            // The width is fixed to the column width and the height is unbounded, so wrapped text
            // reports its full height.
            cell.Measure(new SizeF(cell.ColumnInfo.Width, float.PositiveInfinity));
            return cell.DesiredSize;
        }
        #endregion
       
        #region BaseCell
        /// <summary>
        /// Builds a sample data cell that carries the grid's default cell appearance and is not
        /// attached to any row.
        /// </summary>
        public static class BaseCell
        {
            #region Methods

            internal static Telerik.WinControls.UI.GridCellElement InitializeBaseCell(Telerik.WinControls.UI.RadGridView radGridView)
            {
                Telerik.WinControls.UI.GridCellElement cellElement = null;
                // Creates the element tree and, if missing, a BindingContext before any visual
                // rows are inspected.
                radGridView.LoadElementTree();
                if (radGridView.BindingContext == null)
                {
                    radGridView.BindingContext = new System.Windows.Forms.BindingContext();
                }
                System.Windows.Forms.Form form = radGridView.FindForm();
                if (form != null)
                {
                    // Form.Invoke runs PrepareGridView on the thread that owns the form and waits
                    // for it to finish; a grid without a form is not prepared.
                    form.Invoke(new PrepareGridViewDelegate(PrepareGridView), new object[] { radGridView });
                }
                GridRowElement row = null;
                foreach (RadElement visualRow in radGridView.TableElement.VisualRows)
                {
                    GridRowElement rowElement = visualRow as Telerik.WinControls.UI.GridDataRowElement;
                    if (rowElement != null)
                    {
                        // Even rows are preferred, but odd ones are accepted when the grid has
                        // fewer than three rows. Selected and current rows, and rows with local
                        // colors, are skipped so their highlight is not taken as the default look.
                        if (!rowElement.IsOdd || radGridView.RowCount < 3)
                        {
                            if (!rowElement.IsSelected && !rowElement.IsCurrent && CheckSourceOfVisualSettings(visualRow))
                            {
                                row = visualRow as Telerik.WinControls.UI.GridDataRowElement;
                                if (row != null)
                                {
                                    foreach (RadElement visualCell in row.VisualCells)
                                    {
                                        Telerik.WinControls.UI.GridDataCellElement cell = visualCell as Telerik.WinControls.UI.GridDataCellElement;
                                        if ((cell != null) && CheckSourceOfVisualSettings(visualCell))
                                        {
                                            cellElement = cell;
                                            // The break leaves only the cell loop; the scan of
                                            // later rows continues, and a later qualifying row
                                            // replaces this pick.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Fallback: creates an unattached cell for each column and keeps the first one
                // without local colors.
                if (cellElement == null)
                {
                    for (int i = 0; i < radGridView.ColumnCount; i++)
                    {
                        Telerik.WinControls.UI.GridDataCellElement tempGridDataCellElement = new Telerik.WinControls.UI.GridDataCellElement(radGridView.Columns[i], null);
                        if (CheckSourceOfVisualSettings(tempGridDataCellElement))
                        {
                            cellElement = tempGridDataCellElement;
                            break;
                        }
                    }
                }
                if (cellElement != null)
                {
                    // Both paths return a copy of the cell with a solid fill.
                    cellElement = InitializeNewGridCellElement((Telerik.WinControls.UI.GridDataCellElement)cellElement);
                }

                return cellElement;
            }


            delegate void PrepareGridViewDelegate(Telerik.WinControls.UI.RadGridView radGridView);
            /// <summary>
            /// Ends initialization and updates the root element's layout before VisualRows is
            /// scanned.
            /// </summary>
            private static void PrepareGridView(Telerik.WinControls.UI.RadGridView radGridView)
            {
                radGridView.EndInit();
                radGridView.RootElement.UpdateLayout();
            }

            /// <summary>
            /// Copies alignment, fore color and font into a new cell for the same column. It then
            /// replaces any gradient with one solid color from GetBackColor, which blends the
            /// gradient of the source cell or of an opaque ancestor.
            /// </summary>
            static Telerik.WinControls.UI.GridDataCellElement InitializeNewGridCellElement(Telerik.WinControls.UI.GridDataCellElement gridDataCellElement)
            {
                Telerik.WinControls.UI.GridDataCellElement gridDataCellElementToOperateWith = new Telerik.WinControls.UI.GridDataCellElement(gridDataCellElement.ColumnInfo, null);
                gridDataCellElementToOperateWith.TextAlignment = gridDataCellElement.TextAlignment;
                gridDataCellElementToOperateWith.ForeColor = gridDataCellElement.ForeColor;
                gridDataCellElementToOperateWith.Font = gridDataCellElement.Font;
                gridDataCellElementToOperateWith.NumberOfColors = 1;
                gridDataCellElementToOperateWith.GradientStyle = GradientStyles.Solid;
                gridDataCellElementToOperateWith.DrawFill = true;
                gridDataCellElementToOperateWith.BackColor = Utils.GetBackColor(gridDataCellElement);
                return gridDataCellElementToOperateWith;
            }
            #endregion
        }

        #endregion
    }
    #endregion
}
