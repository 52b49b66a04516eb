namespace ElleVo.Vehicles
{
    /// <summary>
    /// Marks an object that the core tools (tables, status, maps) show; it has no members of its own.
    /// </summary>
    public interface ICoreTools
    {
    }
}
