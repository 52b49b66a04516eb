namespace ElleVo.Common;

/// <summary>
/// The character that separates the fields of a delimited line; Custom takes the first character
/// of the settings' custom delimiter (see ImportHelpers.GetDelimeterChar).
/// </summary>
public enum Delimiter
{
    Comma = 0,
    Space = 1,
    Tab = 2,
    Custom = 3
}
