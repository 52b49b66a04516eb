// Stand-in for Autodesk AutoCAD (a CAD host): the enumerations of the database services that the code names.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode
    {
        ForRead = 0,
        ForWrite = 1,
    }

    public enum DwgVersion
    {
        Current = 33,
    }

    public enum FileOpenMode
    {
        OpenForReadAndReadShare = 1,
    }

    public enum XrefStatus
    {
        NotAnXref = 0,
        Resolved = 1,
        Unloaded = 2,
        Unreferenced = 3,
        FileNotFound = 4,
        Unresolved = 5
    }

    public enum AttachmentPoint
    {
        BaseLeft = 0,
        TopLeft = 1,
        TopCenter = 2,
        TopRight = 3,
        MiddleLeft = 4,
        MiddleCenter = 5,
        MiddleRight = 6,
        BottomLeft = 7,
        BottomCenter = 8,
        BottomRight = 9
    }
}
