/*
 * Alignment choices for ExcelML styles. Their member names are written as-is into ss:Horizontal
 * and ss:Vertical, and Automatic on both axes writes no Alignment tag at all.
 */
namespace Telerik.WinControls.UI.Export.ExcelML
{
    public enum HorizontalAlignmentType
    {
        Automatic,
        Left,
        Center,
        Right
    }

    public enum VerticalAlignmentType
    {
        Automatic,
        Top,
        Center,
        Bottom
    }
}
