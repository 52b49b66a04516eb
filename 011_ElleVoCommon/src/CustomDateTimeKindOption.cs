namespace ElleVo.Common;

/// <summary>
/// How the times of an imported file relate to UTC: already UTC, the local time of this computer,
/// or UTC plus an offset that the user enters (ImportFileSettings.CustomTimeFromUtcImportOffset).
/// </summary>
public enum CustomDateTimeKindOption
{
    Utc = 0,
    Local = 1,
    Custom = 2
}
