// Stand-in for Autodesk AutoCAD (a CAD host): start-up of the RealDWG runtime with the host's
// services.
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Runtime
{
    public static class RuntimeSystem
    {
        public static HostApplicationServices HostServices { get; private set; }

        public static int LanguageId { get; private set; }

        public static void Initialize(HostApplicationServices hostApplicationServices, int lcid)
        {
            HostServices = hostApplicationServices ?? throw new System.ArgumentNullException(nameof(hostApplicationServices));
            LanguageId = lcid;
        }
    }
}
