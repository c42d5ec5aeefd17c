/*
 * Declares the delegates and argument types for the ExcelML export's three hooks. One fires when a
 * table is created and carries the sheet index. One fires per row with the grid row and its new
 * RowElement. One fires per cell with the grid position, row type, source cell, and the
 * CellElement and SingleStyleElement being built. Every value is read-only, so handlers act by
 * changing the referenced elements in place.
 */
namespace Telerik.WinControls.UI.Export.ExcelML
{
    using System;

    public delegate void ExcelCellFormattingEventHandler(object sender, ExcelCellFormattingEventArgs e);

    public delegate void ExcelRowFormattingEventHandler(object sender, ExcelRowFormattingEventArgs e);

    public delegate void ExcelTableCreatedEventHandler(object sender, ExcelTableCreatedEventArgs e);

    /// <summary>
    /// Raised for each exported cell; handlers may change the cell and its style.
    /// </summary>
    public class ExcelCellFormattingEventArgs : EventArgs
    {
        private int gridRowIndex;
        private int gridColumnIndex;
        /// <summary>
        /// A handler can compare this with typeof(GridViewTableHeaderRowInfo) to format only header
        /// cells.
        /// </summary>
        private Type gridRowInfoType;
        private GridViewCellInfo gridCellInfo;
        private CellElement excelCellElement;
        /// <summary>
        /// A handler changes formatting by editing this style's parts; for example, setting
        /// FontStyle.Bold to true adds ss:Bold="1" when the style renders.
        /// </summary>
        private SingleStyleElement excelStyleElement;

        public ExcelCellFormattingEventArgs(int gridRowIndex, int gridColumnIndex, Type gridRowInfoType, GridViewCellInfo gridCellInfo, CellElement excelCellElement, SingleStyleElement excelStyleElement)
        {
            this.gridRowIndex = gridRowIndex;
            this.gridColumnIndex = gridColumnIndex;
            this.gridRowInfoType = gridRowInfoType;
            this.gridCellInfo = gridCellInfo;
            this.excelCellElement = excelCellElement;
            this.excelStyleElement = excelStyleElement;
        }

        public int GridRowIndex
        {
            get { return this.gridRowIndex; }
        }

        public int GridColumnIndex
        {
            get { return this.gridColumnIndex; }
        }

        public Type GridRowInfoType
        {
            get { return this.gridRowInfoType; }
        }

        public GridViewCellInfo GridCellInfo
        {
            get { return this.gridCellInfo; }
        }

        public CellElement ExcelCellElement
        {
            get { return this.excelCellElement; }
        }

        public SingleStyleElement ExcelStyleElement
        {
            get { return this.excelStyleElement; }
        }
    }

    /// <summary>
    /// Raised for each exported row before its cells are added.
    /// </summary>
    public class ExcelRowFormattingEventArgs : EventArgs
    {
        private GridViewRowInfo gridRowInfo;
        /// <summary>
        /// Attributes added to this row are written on its Row tag, because RowElement renders
        /// through ElementBase.
        /// </summary>
        private RowElement excelRowElement;

        public ExcelRowFormattingEventArgs(GridViewRowInfo gridRowInfo, RowElement excelRowElement)
        {
            this.gridRowInfo = gridRowInfo;
            this.excelRowElement = excelRowElement;
        }

        public GridViewRowInfo GridRowInfo
        {
            get { return this.gridRowInfo; }
        }

        public RowElement ExcelRowElement
        {
            get { return this.excelRowElement; }
        }
    }

    /// <summary>
    /// Raised when a worksheet's table is created, before any grid row is written.
    /// </summary>
    public class ExcelTableCreatedEventArgs : EventArgs
    {
        private TableElement excelTableElement;
        /// <summary>
        /// The sheet index tells tables apart when one export builds more than one worksheet.
        /// </summary>
        private int sheetIndex;

        public ExcelTableCreatedEventArgs(TableElement excelTableElement, int sheetIndex)
        {
            this.excelTableElement = excelTableElement;
            this.sheetIndex = sheetIndex;
        }

        public TableElement ExcelTableElement
        {
            get { return this.excelTableElement; }
        }

        public int SheetIndex
        {
            get { return this.sheetIndex; }
        }
    }
}
