/*
 * Keeps the helmsman display view model passed to its constructor in a read-only field.
 */
namespace ElleVo.Guidance.ViewModels
{
    class ConfigureHelmsmanViewModel
    {
        private readonly HelmsmanDisplayViewModel helmsmanDisplayViewModel;

        public ConfigureHelmsmanViewModel(HelmsmanDisplayViewModel helmsmanDisplayViewModel)
        {
            this.helmsmanDisplayViewModel = helmsmanDisplayViewModel;
        }
    }
}
