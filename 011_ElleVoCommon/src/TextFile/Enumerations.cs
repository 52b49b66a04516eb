/*
 * Options that describe a text file's layout. They set how fields are separated or sized, and how
 * header rows and data rows are recognised.
 */
using System.ComponentModel.Composition;

namespace ElleVo.Common.TextFile
{
    /// <summary>
    /// None is 0, so it is the value of any FieldDelimiter that has not been set.
    /// </summary>
    public enum FieldDelimiter
    {
        None = 0,
        Comma = 1,
        Tab = 2,
        Space = 3,
        Semicolon = 4,
        Other = 5
    }

    public enum FieldDelimiterType
    {
        Delimited = 0,
        FixedWidth = 1
    }

    public enum HeaderRowOption
    {
        FixedNumberOfRows = 0,
        RowsAboveFirstBlankLine = 1,
        HeaderPrefix = 2
    }

    public enum DataRowOption
    {
        AfterHeader = 0,
        HasPrefix = 1
    }
}
