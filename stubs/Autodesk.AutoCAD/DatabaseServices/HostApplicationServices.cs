// Stand-in for Autodesk AutoCAD (a CAD host): the services that a RealDWG host supplies to the runtime.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class HostApplicationServices
    {
        public static Database WorkingDatabase { get; set; }

        /// <summary>
        /// Finds a file (font, xref, ...) that a drawing names.
        /// </summary>
        public abstract string FindFile(string fileName, Database database, FindFileHint hint);
    }

    public enum FindFileHint
    {
        Default = 0,
    }
}
