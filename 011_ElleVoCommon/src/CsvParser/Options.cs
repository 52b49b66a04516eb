namespace ElleVo.Common.CsvParser;

/// <summary>
/// How ParseCsv reads a file: the field delimiter, how many leading header lines to skip, and an
/// optional prefix that data lines must start with.
/// </summary>
public class Options
{
    public Options()
    {
        FieldDelimiter = ',';
        LinePrefix = string.Empty;
    }

    public char FieldDelimiter { get; set; }

    /// <summary>
    /// When set, the first HeaderRowCount lines of the file are not parsed.
    /// </summary>
    public bool SkipHeader { get; set; }

    public int HeaderRowCount { get; set; }

    /// <summary>
    /// When not empty, only lines that start with this text are parsed. The prefix stays part of
    /// the line, so it is the start of the first token.
    /// </summary>
    public string LinePrefix { get; set; }
}
