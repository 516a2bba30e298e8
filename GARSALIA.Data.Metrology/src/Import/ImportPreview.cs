/*
 * Declares options for importing a delimited text file: what kind of data is imported, the field
 * delimiter, the meaning of each column, the decimal mark and the thousands separator.
 */
using GARSALIA.Core;

namespace GARSALIA.Data.Metrology.Import
{
    public enum ImportType
    {
        Points,
        CloudPoints,
        PointFeatures
    }

    public enum DelimeterType
    {
        Comma,
        Space,
        Tab,
        Other
    }

    public enum ImportField
    {
        Name,
        X,
        Y,
        Z,
        Folder,
        Ignored
    }

    public enum DecimalMark
    {
        Point,
        Comma,
        Single_Quote
    }

    public enum ThousandsSeparator
    {
        None,
        Comma,
        Space,
        Single_Quote,
        Point
    }
}
