/*
 * Declares the delegates and argument types for the CSV export's two hooks: one per cell and one
 * when the table is created. Every value is set in a constructor and exposed read-only, so a
 * handler acts by changing the referenced CellElement or TableElement in place rather than by
 * replacing it.
 */
namespace Telerik.WinControls.UI.Export.CSV
{
    using System;

    public delegate void CSVCellFormattingEventHandler(object sender, CSVCellFormattingEventArgs e);

    public delegate void CSVTableCreatedEventHandler(object sender, CSVTableCreatedEventArgs e);

    /// <summary>
    /// Raised for each csv cell before it is written; handlers may change CSVCellElement.
    /// </summary>
    public class CSVCellFormattingEventArgs : EventArgs
    {
        private int gridRowIndex;
        private int gridColumnIndex;
        /// <summary>
        /// This holds the runtime type of the row info, so a handler can compare it with a row-info
        /// class to treat header, summary and data rows differently.
        /// </summary>
        private Type gridRowInfoType;
        private GridViewCellInfo gridViewCellInfo;
        /// <summary>
        /// Handlers cannot swap this element for another one, because its property has no setter;
        /// only edits to this object reach the output.
        /// </summary>
        private CellElement csvCellElement;
        /// <summary>
        /// The value is passed separately from the cell info, so it can differ from the cell's own
        /// value when the exporter supplies a converted one.
        /// </summary>
        private object innerCellValue;

        public CSVCellFormattingEventArgs(int gridRowIndex, int gridColumnIndex, Type gridRowInfoType, GridViewCellInfo gridViewCellInfo, CellElement csvCellElement, object innerCellValue)
        {
            this.gridRowIndex = gridRowIndex;
            this.gridColumnIndex = gridColumnIndex;
            this.gridRowInfoType = gridRowInfoType;
            this.gridViewCellInfo = gridViewCellInfo;
            this.csvCellElement = csvCellElement;
            this.innerCellValue = innerCellValue;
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
            get { return this.gridViewCellInfo; }
        }

        public CellElement CSVCellElement
        {
            get { return this.csvCellElement; }
        }

        public object InnerCellValue
        {
            get { return this.innerCellValue; }
        }
    }

    /// <summary>
    /// Raised when the csv table is created, before any grid row is written.
    /// </summary>
    public class CSVTableCreatedEventArgs : EventArgs
    {
        /// <summary>
        /// Only the element reference is exposed, so a handler changes the table by editing it in
        /// place.
        /// </summary>
        private TableElement csvTableElement;

        public CSVTableCreatedEventArgs(TableElement csvTableElement)
        {
            this.csvTableElement = csvTableElement;
        }

        public TableElement CSVTableElement
        {
            get { return this.csvTableElement; }
        }
    }
}
