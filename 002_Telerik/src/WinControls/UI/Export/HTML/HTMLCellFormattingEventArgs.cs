#region Usings

using System;
using Telerik.WinControls.UI.Export.HTML;
using System.ComponentModel;

#endregion

namespace Telerik.WinControls.UI.Export.HTML
{
    /// <summary>
    /// This event is raised every time html cell is created.
    /// </summary>
    public class HTMLCellFormattingEventArgs : EventArgs
    {
        #region Class Members

        /// <summary>
        /// Arguments for the event raised for each HTML cell; handlers may edit HTMLCellElement
        /// before it is rendered.
        /// </summary>
        private int gridColumnIndex;
        private int gridRowIndex;

        private Type gridRowInfoType; 

        private GridViewCellInfo gridViewCellInfo;
        private CellElement htmlCellElement;

        private object innerCellValue;
        private bool cancelConditionalFormatting;
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets number of column that generates this html cell.
        /// </summary>
        /// <value>A int value that contain column index.</value>
        public int GridColumnIndex
        {
            get { return this.gridColumnIndex; }
        }

        /// <summary>
        /// Gets the index of row that generates this cell.
        /// </summary>
        /// <value>A <see cref="System.Int32"/> value that contain row index.</value>
        public int GridRowIndex
        {
            get { return this.gridRowIndex; }
        }

        /// <summary>
        /// Gets the type of row info that generates this cell.
        /// </summary>
        /// <value>A System.Type value that represents row info type.</value>
        public Type GridRowInfoType
        {
            get { return this.gridRowInfoType; }
        }

        /// <summary>
        /// Gets the grid cell that produces the html cell
        /// </summary>
        /// <value>A GridViewCellInfo value that represents grid cell.</value>
        public GridViewCellInfo GridCellInfo
        {
            get { return this.gridViewCellInfo; }
        }

        /// <summary>
        /// Gets the html cell, which has been created
        /// </summary>
        /// <value>A CellEelement value that represesnt html cell.</value>
        public CellElement HTMLCellElement
        {
            get { return this.htmlCellElement; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to cancel row conditional formatting for html export
        /// </summary>
        /// <value><c>true</c> if row conditional formatting should be canceled; otherwise, <c>false</c>.</value>
        [DefaultValue(false)]
        public bool CancelConditionalFormatting
        {
            get
            {
                return this.cancelConditionalFormatting;
            }  
            set
            {
                this.cancelConditionalFormatting = value;
            }
        }
        /// <summary>
        /// Gets the cell inner value
        /// </summary>
        /// <value>The inner cell value.</value>
        public object InnerCellValue
        {
            get { return this.innerCellValue; }
        }
        #endregion

        #region Constructor

        public HTMLCellFormattingEventArgs(int gridRowIndex, int gridColumnIndex, Type gridRowInfoType, GridViewCellInfo gridViewCellInfo, CellElement htmlCellElement, object innerCellValue)
        {
            this.gridRowIndex = gridRowIndex;
            this.gridColumnIndex = gridColumnIndex;
            this.gridViewCellInfo = gridViewCellInfo;
            this.htmlCellElement = htmlCellElement;
            this.innerCellValue = innerCellValue;
            this.gridRowInfoType = gridRowInfoType;
        }
        #endregion
    }
}
