namespace ElleVo.Framework
{
    /// <summary>
    /// The metadata that <see cref="ModuleMetadataAttribute"/> exports with a module.
    /// </summary>
    public interface IModuleMetaData
    {
        int Level { get; }

        string LicenseGroup { get; }
    }
}
