/*
 * Contracts for converting a text file between coordinate reference systems. A conversion holds a
 * reprojector and rewrites the header and each data row as lists of strings. Source and target are
 * identified by CRS id, and the target chooses whether the header is rewritten.
 */
using System.Collections.Generic;

namespace ElleVo.Geodetics.Utilities.ViewModels
{
    public enum AttitudeOffsetConvention
    {
        AlignedWithReference = 0,
        AlignedWithOffset = 1
    }

    internal interface IFileConversion
    {
        IReprojector Reprojector { get; }
        IList<string> ApplyHeaderConversion(IList<string> input, int headerRowIndex, ElleVo.Common.TextFile.TextFileSchema schema);
        IList<string> ApplyDataRowConversion(IList<string> input);
    }

    internal interface IFileConversionSource
    {
        int CrsId { get; }
    }

    internal interface IFileConversionTarget
    {
        int CrsId { get; }
        bool UpdateHeader { get; set; }
    }

    internal interface IHeaderProvider
    {
        string GetColumnHeader(int index);
        /// <summary>
        /// Inverse of GetColumnHeader: maps header text back to its column index.
        /// </summary>
        int GetColumnIndex(string columnHeader);

    }
}
