/*
 * Exposes the Layback length of a FixedLaybackValue for editing, changing that object directly.
 */
using Caliburn.Micro;

using ElleVo.Common.Units;
using ElleVo.LaybackConnection.Models;

namespace ElleVo.LaybackConnection.ViewModels
{
    internal class FixedLaybackViewModel : Screen
    {
        private FixedLaybackValue fixedLaybackValue;

        public FixedLaybackViewModel(FixedLaybackValue fixedLaybackValue)
        {
            this.fixedLaybackValue = fixedLaybackValue;
        }

        public Length Layback
        {
            get { return fixedLaybackValue.Layback; }
            set
            {
                // An unchanged length returns early without a notification.
                if (value == fixedLaybackValue.Layback) return;

                // The value object passed in is changed in place, so whoever holds it sees the new
                // length at once.
                fixedLaybackValue.Layback = value;
                NotifyOfPropertyChange(() => Layback);
            }
        }
    }
}
