using System.Diagnostics;

namespace ElleVo.Common.Extensions
{
    public static class ExploreExtensions
    {
        /// <summary>
        /// Opens Windows Explorer on the file's folder with the file selected.
        /// </summary>
        public static void ExploreToFile(this string filePath)
        {
            Process.Start("explorer.exe", "/select,\"" + filePath + "\"");
        }
    }
}
