namespace ElleVo.RelativePosition.LocalizedResources
{
    /// <summary>
    /// The localized texts that XAML binds to through <see cref="LocalizedResources"/>; the part
    /// has none of its own yet.
    /// </summary>
    public class Strings
    {
    }
}
