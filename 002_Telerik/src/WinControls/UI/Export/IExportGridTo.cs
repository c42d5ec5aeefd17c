namespace Telerik.WinControls.UI.Export
{
    using System;

    /// <summary>
    /// An exporter of a grid to a file.
    /// </summary>
    public interface IExportGridTo
    {
        /// <summary>
        /// Exports the grid to the file; its extension is replaced by the exporter's.
        /// </summary>
        void RunExport(string fileName);
    }

    /// <summary>
    /// Whether hidden rows and columns are exported. Names that mean the same share one value.
    /// </summary>
    public enum HiddenOption
    {
        DoNotExport = 0,
        Skip = 0,
        /// <summary>Hidden rows and columns are written as if shown.</summary>
        Export = 1,
        /// <summary>Hidden rows and columns are written but marked hidden.</summary>
        ExportAsHidden = 2,
        ExportAndHideHiddenCells = 2,
        Unexport = 2
    }

    /// <summary>
    /// Which summary rows are exported. Names that mean the same share one value.
    /// </summary>
    public enum SummariesOption
    {
        /// <summary>Top and bottom summary rows.</summary>
        ExportAll = 0,
        ExportOnlyTop = 1,
        ExportTopSummaries = 1,
        ExportTopOnly = 1,
        ExportOnlyBottom = 2,
        ExportBottomSummaries = 2,
        ExportBottomOnly = 2,
        DoNotExport = 3
    }

    /// <summary>
    /// Whether a paged grid exports all its pages or only the current one.
    /// </summary>
    public enum PagingExportOption
    {
        AllPages = 0,
        ExportAllPages = 0,
        CurrentPage = 1,
        ExportOnlyCurrentPage = 1
    }

    /// <summary>
    /// Which child view of a hierarchy row is exported. Names that mean the same share one value.
    /// </summary>
    public enum ChildViewExportMode
    {
        /// <summary>Each hierarchy row's active view, as it is.</summary>
        CurrentView = 0,
        ExportCurrent = 0,
        /// <summary>The first child view.</summary>
        ExportFromFirst = 1,
        /// <summary>The view that the ChildViewExporting handler chooses.</summary>
        ChooseView = 2,
        ExportWithCallback = 2,
        ExportCustom = 2
    }

    public delegate void ChildViewExportingEventHandler(object sender, ChildViewExportingEventArgs e);

    /// <summary>
    /// Raised for a hierarchy row before its child view is exported; the handler may change
    /// ActiveViewIndex.
    /// </summary>
    public class ChildViewExportingEventArgs : EventArgs
    {
        private int activeViewIndex;
        private GridViewHierarchyRowInfo hierarchyRowInfo;

        public ChildViewExportingEventArgs(int activeViewIndex, GridViewHierarchyRowInfo hierarchyRowInfo)
        {
            this.activeViewIndex = activeViewIndex;
            this.hierarchyRowInfo = hierarchyRowInfo;
        }

        /// <summary>
        /// Gets or sets the index of the child view to export.
        /// </summary>
        public int ActiveViewIndex
        {
            get { return this.activeViewIndex; }
            set { this.activeViewIndex = value; }
        }

        /// <summary>
        /// Gets the hierarchy row whose child view is exported.
        /// </summary>
        public GridViewHierarchyRowInfo HierarchyRowInfo
        {
            get { return this.hierarchyRowInfo; }
        }
    }
}
