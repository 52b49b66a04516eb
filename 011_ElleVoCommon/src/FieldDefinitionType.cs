namespace ElleVo.Common;

/// <summary>
/// How the fields of an imported line are found: split at a delimiter, cut at fixed columns, or
/// decoded from Modbus registers. Delimited is the default of new import settings.
/// </summary>
public enum FieldDefinitionType
{
    Delimited = 0,
    FixedLength = 1,
    Modbus = 2
}
