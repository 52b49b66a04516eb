using System;

namespace ElleVo.Common.Exceptions
{
    /// <summary>
    /// Thrown by a layout item factory when a saved view must not be restored (for example a view
    /// of a module that is switched off); the workspace then skips it instead of showing a
    /// placeholder.
    /// </summary>
    [Serializable]
    public class DoNotRestoreViewException : Exception
    {
        public DoNotRestoreViewException()
            : base("The view is not to be restored.")
        {
        }

        public DoNotRestoreViewException(string message)
            : base(message)
        {
        }
    }
}
