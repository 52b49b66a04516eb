using System.IO;

namespace ElleVo.NavViewCore.Visualizations
{
    public static class ProjectFullPathExtensions
    {
        /// <summary>
        /// The full path of a path stored relative to the project folder (the program's current
        /// folder, as ToProjectRelativePath makes it), e.g. "Visuals\\hull.png" gives
        /// "C:\\Project\\Visuals\\hull.png"; a full path stays as it is and null or empty gives null.
        /// </summary>
        public static string ToFullpath(this string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            return Path.GetFullPath(Path.Combine(Directory.GetCurrentDirectory(), path));
        }
    }
}
