namespace ElleVo.Common.Types
{
    /// <summary>
    /// What the new project wizard's station page offers: ProjectAndStation shows the station
    /// choices, All and Cancel keep the page to the project.
    /// </summary>
    public enum StationSelectOptions
    {
        All,
        Cancel,
        ProjectAndStation,
    }
}
