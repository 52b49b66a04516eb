namespace ElleVo.Modules.Explorer.Resources
{
    /// <summary>
    /// The assembly that holds the explorer's images, for pack URIs
    /// (pack://application:,,,/{AssemblyName};component/...).
    /// </summary>
    public static class AssemblyResources
    {
        public const string AssemblyName = "ElleVo.ResourceLibrary";
    }
}
