namespace ElleVo.TimeSync.LocalizedResources;

/// <summary>
/// The part's localized texts, reached from XAML through <see cref="LocalizedResources"/>.
/// </summary>
public class Strings
{
}
