using System;

namespace ElleVo.Framework.ViewModels
{
    public partial class ProgressDialogViewModel : IDisposable
    {
        /// <summary>
        /// Closes the progress dialog, so a `using` block around a job takes the dialog down when
        /// the job ends, also after an error or a cancellation.
        /// </summary>
        public void Dispose()
        {
            TryClose();
        }
    }
}
