namespace ElleVo.IO.Lodestar.LocalizedResources
{
    /// <summary>
    /// The part's localized strings, shared through LocalizedResources for binding. The ribbon's
    /// View group and Windows entry are the program's own, so they are read from the framework's
    /// strings.
    /// </summary>
    public class Strings
    {
        public static string View => ElleVo.Framework.LocalizedResources.Strings.View;

        public static string Windows => ElleVo.Framework.LocalizedResources.Strings.Windows;
    }
}
