// Stand-in for MFORMATSLib: the preview's OnEventSafe event (as "wpf_nextframe" surfaces arrive); with no renderer it is never raised.
namespace MFORMATSLib
{
    public delegate void IMFEvents_OnEventSafeEventHandler(string bsChannelID, string bsEventName, string bsEventParam, object pEventObject);

    public partial class MFPreviewClass
    {
#pragma warning disable CS0067 // never raised: there is no renderer
        public event IMFEvents_OnEventSafeEventHandler OnEventSafe;
#pragma warning restore CS0067
    }
}
