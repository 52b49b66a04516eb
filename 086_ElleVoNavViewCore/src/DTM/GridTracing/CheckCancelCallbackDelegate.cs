/*
 * Callback type that takes a status string and returns a bool.
 */
namespace ElleVo.NavViewCore.DTM.GridTracing {
    public delegate bool CheckCancelCallbackDelegate(string statusUpdate);
}
