/*
 * Holds the grid state that an export disturbs: current row, both scroll positions, paging flag
 * and page index, grouped-column display, and the selected rows and cells. The six scalar values
 * are fixed in the constructor and only have getters. The two selection lists start empty and are
 * filled by callers through their getters.
 */
namespace Telerik.WinControls.Export
{
    using System.Collections.Generic;
    using Telerik.WinControls.UI;

    /// <summary>
    /// The grid state that an export changes and puts back afterwards.
    /// </summary>
    public class GridExportState
    {
        private GridViewRowInfo currentRow;
        private int vScrollBarValue;
        private int hScrollBarValue;
        /// <summary>
        /// The paging flag and the page index are stored separately, so the page index is kept even
        /// when paging was off.
        /// </summary>
        private bool pagingState;
        private int currentPageIndex;
        private bool showGroupedColumns;
        /// <summary>
        /// Both lists are created here, so SelectedRows and SelectedCells are never null. Each
        /// getter returns the same instance every time, so items added through it are kept.
        /// </summary>
        private List<GridViewRowInfo> selectedRows = new List<GridViewRowInfo>();
        private List<GridViewCellInfo> selectedCells = new List<GridViewCellInfo>();

        /// <summary>
        /// Arguments are stored as given, with no checks; a null currentRow is kept as null.
        /// </summary>
        public GridExportState(GridViewRowInfo currentRow, int vScrollBarValue, int hScrollBarValue, bool pagingState, int currentPageIndex, bool showGroupedColumns)
        {
            this.currentRow = currentRow;
            this.vScrollBarValue = vScrollBarValue;
            this.hScrollBarValue = hScrollBarValue;
            this.pagingState = pagingState;
            this.currentPageIndex = currentPageIndex;
            this.showGroupedColumns = showGroupedColumns;
        }

        public GridViewRowInfo CurrentRow
        {
            get { return this.currentRow; }
        }

        public int VScrollBarValue
        {
            get { return this.vScrollBarValue; }
        }

        public int HScrollBarValue
        {
            get { return this.hScrollBarValue; }
        }

        /// <summary>
        /// Whether paging was enabled.
        /// </summary>
        public bool PagingState
        {
            get { return this.pagingState; }
        }

        public int CurrentPageIndex
        {
            get { return this.currentPageIndex; }
        }

        public bool ShowGroupedColumns
        {
            get { return this.showGroupedColumns; }
        }

        public List<GridViewRowInfo> SelectedRows
        {
            get { return this.selectedRows; }
        }

        public List<GridViewCellInfo> SelectedCells
        {
            get { return this.selectedCells; }
        }
    }
}
