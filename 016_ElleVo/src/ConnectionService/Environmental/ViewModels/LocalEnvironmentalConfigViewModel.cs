/*
 * Builds the configuration dialog for a local environmental: after the base refresh it adds a
 * general Config tab and a Graphics tab, both editing the Config exposed by the base class.
 */
namespace ElleVo.ConnectionService.Environmental.ViewModels
{
    internal class LocalEnvironmentalConfigViewModel : EnvironmentalConfigViewModel
    {
        private readonly Models.LocalEnvironmental localEnvironmental;
        public LocalEnvironmentalConfigViewModel(Models.LocalEnvironmental localEnvironmental, Framework.DialogButtons dialogButtons)
            : base(localEnvironmental, dialogButtons)
        {
            this.localEnvironmental = localEnvironmental;
        }
        public override void UpdateFromModel()
        {
            base.UpdateFromModel();

            Items.Add(new ConfigViewModel(Config));
            Items.Add(new GraphicsConfigViewModel(Config.GraphicsConfig));
        }
    }
}
