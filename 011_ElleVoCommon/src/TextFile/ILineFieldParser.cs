/*
 * Splits one line of text into its field strings.
 */
using System;
using System.Collections.Generic;

namespace ElleVo.Common.TextFile
{
    internal interface ILineFieldParser
    {
        IList<String> ParseLine(string line);
    }
}
