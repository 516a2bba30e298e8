/*
 * Import and export option enums covering file type, repository data kind, field delimiter, and
 * decimal and thousands separators.
 */
namespace LanreFen.FennoVan.Core.ImportExport
{
    public enum ExportTypes
    {
        Txt,
        Csv,
        Xyz,
        Excel
    }

    public enum RepositoryDataType
    {
        Points,
        PointCloud,
        DhTable
    }

    public enum DelimiterType
    {
        Comma,
        Space,
        Tab,
        Semicolon
    }

    public enum DecimalNumberSeparators
    {
        Point,
        Comma,
        SingleQuote
    }

    /// <summary>
    /// None is zero, so an unset thousands separator means no grouping.
    /// </summary>
    public enum ThousandsNumberSeparators
    {
        None,
        Comma,
        Point,
        SingleQuote,
        Space
    }
}
