namespace Telerik.WinControls.Export
{
    using System.Collections.Generic;
    using Telerik.WinControls.UI;

    /// <summary>
    /// Walks a view's rows in display order. With ProcessHierarchy, the rows of each hierarchy
    /// row's ActiveView follow that row, level by level.
    /// </summary>
    public class ExportGridTraverser
    {
        private readonly Stack<IEnumerator<GridViewRowInfo>> enumerators = new Stack<IEnumerator<GridViewRowInfo>>();
        private GridViewRowInfo current;
        private bool processHierarchy;

        public ExportGridTraverser(GridViewInfo viewInfo)
        {
            this.enumerators.Push(viewInfo.Rows.GetEnumerator());
        }

        public bool ProcessHierarchy
        {
            get { return this.processHierarchy; }
            set { this.processHierarchy = value; }
        }

        public GridViewRowInfo Current
        {
            get { return this.current; }
        }

        public bool MoveNext()
        {
            // The active view is read only now, so a view that the caller chose for the current
            // row is the one walked.
            GridViewHierarchyRowInfo hierarchyRow = this.current as GridViewHierarchyRowInfo;
            if (this.processHierarchy && hierarchyRow != null && hierarchyRow.ActiveView != null)
            {
                this.enumerators.Push(hierarchyRow.ActiveView.Rows.GetEnumerator());
            }

            while (this.enumerators.Count > 0)
            {
                if (this.enumerators.Peek().MoveNext())
                {
                    this.current = this.enumerators.Peek().Current;
                    return true;
                }

                this.enumerators.Pop();
            }

            this.current = null;
            return false;
        }
    }
}
