using System.Threading.Tasks;
using Caliburn.Micro;

namespace ElleVo.Framework.ViewModels
{
    /// <summary>
    /// A page of a <see cref="ConfigurationWizardViewModel"/>: the wizard awaits OnArriving when
    /// the page is shown and OnLeaving when the user moves on; either returning false keeps the
    /// wizard where it is.
    /// </summary>
    public abstract class AsyncConfigurationWizardPageViewModel : Screen
    {
        public virtual Task<bool> OnArriving()
        {
            return Task.FromResult(true);
        }

        public virtual Task<bool> OnLeaving()
        {
            return Task.FromResult(true);
        }

        public virtual bool IsValid()
        {
            return true;
        }
    }
}
