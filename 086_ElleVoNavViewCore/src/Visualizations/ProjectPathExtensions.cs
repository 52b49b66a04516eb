using System.IO;
using ElleVo.Common.Helpers;

namespace ElleVo.NavViewCore.Visualizations
{
    public static class ProjectPathExtensions
    {
        /// <summary>
        /// The path relative to the project folder (the program's current folder, where relative
        /// paths resolve), e.g. "Visuals\\hull.png"; a path on another drive stays as it is.
        /// </summary>
        public static string ToProjectRelativePath(this string path)
        {
            return FileHelpers.RelativePathTo(Directory.GetCurrentDirectory(), path);
        }
    }
}
