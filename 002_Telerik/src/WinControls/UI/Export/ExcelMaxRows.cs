namespace Telerik.WinControls.UI.Export
{
    /// <summary>
    /// The most rows a worksheet takes before the export starts a new one.
    /// </summary>
    public enum ExcelMaxRows
    {
        Rows65536,
        Rows1048576
    }
}
