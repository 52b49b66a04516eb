// Stand-in for Autodesk AutoCAD (a CAD host): the exception that AutoCAD raises for a failed call.
namespace Autodesk.AutoCAD.Runtime
{
    public class Exception : System.Exception
    {
        public Exception(ErrorStatus errorStatus)
            : base(errorStatus.ToString())
        {
            ErrorStatus = errorStatus;
        }

        public Exception(ErrorStatus errorStatus, string message)
            : base(message)
        {
            ErrorStatus = errorStatus;
        }

        public ErrorStatus ErrorStatus { get; }
    }
}
