namespace ElleVo.Modules.Ribbon.Resources
{
    /// <summary>
    /// Paths of the ribbon images inside the assembly named by AssemblyResources.AssemblyName.
    /// </summary>
    public static class RibbonImages
    {
        public const string Img16_16FolderOpen = "Images/Img16_16/FolderOpen.png";
        public const string Img48_48FolderOpen = "Images/Img48_48/FolderOpen.png";
    }
}
