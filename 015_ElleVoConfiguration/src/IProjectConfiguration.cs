namespace ElleVo.Configuration
{
    /// <summary>
    /// The current project settings as other parts read them (CurrentConfiguration exports itself
    /// under this contract).
    /// </summary>
    public interface IProjectConfiguration
    {
        ProjectConfiguration ProjectConfiguration { get; }

        Preferences Preferences { get; }

        EnvironmentalParameters EnvironmentalParameters { get; }

        OperationalParameters OperationalParameters { get; }
    }
}
