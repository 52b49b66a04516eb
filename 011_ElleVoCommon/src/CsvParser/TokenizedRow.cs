namespace ElleVo.Common.CsvParser;

/// <summary>
/// One parsed data line of a delimited file: its fields in order, and its 1-based line number in
/// the file.
/// </summary>
public class TokenizedRow
{
    public TokenizedRow(int lineNumber, string[] tokens)
    {
        LineNumber = lineNumber;
        Tokens = tokens;
    }

    public int LineNumber { get; }

    public string[] Tokens { get; }
}
