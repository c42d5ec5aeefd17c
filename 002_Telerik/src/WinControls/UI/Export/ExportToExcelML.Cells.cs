/*
 * Turns one grid cell into a CellElement for the ExcelML export. The value is chosen first, a null
 * value is replaced by an empty string, and the data type is then set from the runtime TypeCode of
 * that value through SetDataTypeForCellElement.
 */
using System;
using Telerik.WinControls.UI.Export.ExcelML;

namespace Telerik.WinControls.UI.Export
{
    public partial class ExportToExcelML
    {
        /// <summary>
        /// A header cell holds the column's HeaderText, a summary cell its summary text, a combo
        /// column's cell its looked-up display value, any other cell its value. The data type
        /// follows the value's own type.
        /// </summary>
        private CellElement CreateCellElement(GridViewCellInfo gridCell)
        {
            CellElement cellElement = new CellElement();
            object value;
            GridViewComboBoxColumn comboColumn = gridCell.ColumnInfo as GridViewComboBoxColumn;
            // Row kind is checked before the combo column, so header and summary cells of a combo
            // column still show header text and summary, not a looked-up value.
            if (gridCell.RowInfo is GridViewTableHeaderRowInfo)
            {
                value = gridCell.ColumnInfo.HeaderText;
            }
            else if (gridCell.RowInfo is GridViewSummaryRowInfo)
            {
                value = ((GridViewSummaryRowInfo)gridCell.RowInfo).GetSummary(gridCell.ColumnInfo as GridViewDataColumn);
            }
            else if (comboColumn != null && comboColumn.DisplayMember != null && gridCell.Value != null)
            {
                // The lookup runs only when the column has a DisplayMember and the cell value is
                // not null.
                value = comboColumn.GetLookupValue(gridCell.Value);
            }
            else
            {
                value = gridCell.Value;
            }

            // A null value becomes "". Its TypeCode is String, so the cell keeps the String type
            // and writes an empty String Data element instead of being an Empty cell.
            cellElement.Data.DataItem = value ?? string.Empty;
            TypeCode typeCode = Convert.GetTypeCode(cellElement.Data.DataItem);
            // The range from SByte to Decimal covers every integer type plus Single, Double and
            // Decimal, while Char sits just below it and is left out. For example, an int 42
            // becomes a Number.
            if (typeCode >= TypeCode.SByte && typeCode <= TypeCode.Decimal)
            {
                this.SetDataTypeForCellElement(cellElement, DataType.Number);
            }
            else if (typeCode == TypeCode.DateTime)
            {
                this.SetDataTypeForCellElement(cellElement, DataType.DateTime);
            }
            else if (typeCode == TypeCode.Boolean)
            {
                this.SetDataTypeForCellElement(cellElement, DataType.Boolean);
            }
            else if (typeCode == TypeCode.DBNull)
            {
                // DBNull is not null, so the ?? above leaves it in place. Typed as Empty, it makes
                // DataElement write no Data element at all.
                this.SetDataTypeForCellElement(cellElement, DataType.Empty);
            }

            // Any other type code, such as String or Object, keeps the String default, so the
            // value is written as escaped text.
            return cellElement;
        }
    }
}
