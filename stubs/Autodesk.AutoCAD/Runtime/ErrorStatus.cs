// Stand-in for Autodesk AutoCAD (a CAD host): the error codes that the stand-in raises.
namespace Autodesk.AutoCAD.Runtime
{
    public enum ErrorStatus
    {
        OK = 0,
        InvalidInput = 3,
        KeyNotFound = 7,
        DuplicateRecordName = 96,
        NotOpenForWrite = 81,
        NullExtents = 128,
        
        FilerError = 12,
        
        NoDatabase = 2,
    }
}
