using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ElleVo.Common.CsvParser;

public static class CsvParserExtensions
{
    /// <summary>
    /// Reads the delimited file fileName line by line and returns one row of tokens for each data
    /// line. Header lines (Options.SkipHeader, Options.HeaderRowCount), blank lines and, when a
    /// LinePrefix is given, lines that do not start with it are left out. A field may be enclosed
    /// in double quotes so that it can hold the delimiter; a doubled quote inside stands for one
    /// quote. With a space or tab delimiter, runs of delimiters count as one, as in
    /// ImportHelpers.SplitLine. The file is read lazily as the rows are enumerated.
    /// </summary>
    public static IEnumerable<TokenizedRow> ParseCsv(this string fileName, Options options)
    {
        options ??= new Options();
        int headerRows = options.SkipHeader ? options.HeaderRowCount : 0;
        bool collapseDelimiters = options.FieldDelimiter == ' ' || options.FieldDelimiter == '\t';

        using (var reader = new StreamReader(fileName))
        {
            int lineNumber = 0;
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                lineNumber++;

                if (lineNumber <= headerRows || string.IsNullOrWhiteSpace(line))
                {
                    continue;
                }

                if (!string.IsNullOrEmpty(options.LinePrefix) && !line.StartsWith(options.LinePrefix))
                {
                    continue;
                }

                yield return new TokenizedRow(lineNumber, Tokenize(line, options.FieldDelimiter, collapseDelimiters));
            }
        }
    }

    private static string[] Tokenize(string line, char delimiter, bool collapseDelimiters)
    {
        var tokens = new List<string>();
        var current = new StringBuilder();
        bool inQuotes = false;
        bool tokenStarted = false;

        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];

            if (inQuotes)
            {
                if (c == '"')
                {
                    if (i + 1 < line.Length && line[i + 1] == '"')
                    {
                        current.Append('"');
                        i++;
                    }
                    else
                    {
                        inQuotes = false;
                    }
                }
                else
                {
                    current.Append(c);
                }
            }
            else if (c == delimiter)
            {
                if (!collapseDelimiters || tokenStarted)
                {
                    tokens.Add(current.ToString());
                }

                current.Clear();
                tokenStarted = false;
            }
            else if (c == '"' && current.Length == 0 && !tokenStarted)
            {
                inQuotes = true;
                tokenStarted = true;
            }
            else
            {
                current.Append(c);
                tokenStarted = true;
            }
        }

        if (!collapseDelimiters || tokenStarted)
        {
            tokens.Add(current.ToString());
        }

        return tokens.ToArray();
    }
}
