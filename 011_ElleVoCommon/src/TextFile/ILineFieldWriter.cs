/*
 * Joins a list of field strings into one line of text. It is the counterpart of ILineFieldParser.
 */
using System;
using System.Collections.Generic;

namespace ElleVo.Common.TextFile
{
    internal interface ILineFieldWriter
    {
        string FormatLine(IList<String> items);
    }
}
