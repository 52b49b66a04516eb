/*
 * Shared base for data-provider configuration screens, created without dialog buttons, holding a
 * read-only flag whose inverse IsEnabled is what controls bind to.
 */
using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;

namespace ElleVo.IO.IxBlueIns.ViewModels
{
    abstract class ConfigureDataProviderViewModel : SaveableScreen
    {
        bool isReadOnly;
        
        protected ConfigureDataProviderViewModel() : base(DialogButtons.None)
        {
        }
        
        public bool IsReadOnly
        {
            get => isReadOnly;
            set
            {
                if (value == isReadOnly)
                    return;
                
                isReadOnly = value;
                NotifyOfPropertyChange(nameof(IsReadOnly));
                // IsEnabled has no field of its own, so it is notified here too.
                NotifyOfPropertyChange(nameof(IsEnabled));
            }
        }

        public bool IsEnabled => !isReadOnly;
    }
}
