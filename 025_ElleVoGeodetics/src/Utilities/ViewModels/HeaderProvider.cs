/*
 * Names the columns of a text file and maps a name back to a column number. Real header names are
 * kept only when the schema is delimited, the header row is non-empty, and splitting it on the
 * delimiter gives exactly the expected column count. Otherwise columns get generated names of the
 * form "Col n", which GetColumnIndex parses back.
 */
using System;
using ElleVo.Common.TextFile;
using ElleVo.Common.Extensions;

namespace ElleVo.Geodetics.Utilities.ViewModels
{
    internal class HeaderProvider
    {
        private readonly string[] columnHeaders;

        public HeaderProvider(string headerRow, TextFileSchema schema, int expectedColumnCount)
        {
            if (schema.FieldDelimiterType == FieldDelimiterType.Delimited && !string.IsNullOrEmpty(headerRow))
            {
                var headerRows = headerRow.Split(schema.GetDelimiter());
                if (headerRows.Length == expectedColumnCount)
                {
                    columnHeaders = headerRows;
                }
            }
        }

        /// <summary>
        /// Takes a zero-based index and returns the header text. When no headers were kept or the
        /// index is past their end, it returns "Col n" with n one higher, e.g. index 2 gives "Col
        /// 3".
        /// </summary>
        public string GetColumnHeader(int index)
        {
            if (columnHeaders == null || columnHeaders.Length <= index)
            {
                return $"Col {index + 1}";
            }
            else
            {
                return columnHeaders[index];
            }
        }

        /// <summary>
        /// Returns a one-based column number, matching the "Col n" names, or -1. Without headers,
        /// the text after the first three characters is parsed: "Col 12" gives " 12" and so 12,
        /// since integer parsing allows leading spaces, while "Col " gives -1. With headers, a
        /// found position is shifted up by one.
        /// </summary>
        public int GetColumnIndex(string columnHeader)
        {
            if (columnHeaders == null)
            {
                if (columnHeader.Length <= 3)
                {
                    return -1;
                }
                else if (int.TryParse(columnHeader.Substring(3), out int index) && index >= -1)
                {
                    return index;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                var index = columnHeaders.FindIndex(columnHeader);
                if (index >= 0)
                {
                    return index + 1;
                }
                else
                {
                    return -1;
                }
            }
        }
    }
}
