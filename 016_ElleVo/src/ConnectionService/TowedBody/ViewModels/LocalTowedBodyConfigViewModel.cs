/*
 * Configuration dialog for a local towed body: after the base class refreshes from the model, it
 * adds the Config page and then the Graphics page, in that order.
 */
using ElleVo.ConnectionService.TowedBody.Models;
using ElleVo.Framework;

namespace ElleVo.ConnectionService.TowedBody.ViewModels
{
    internal class LocalTowedBodyConfigViewModel : TowedBodyConfigViewModel
    {
        private readonly LocalTowedBody localTowedBody;

        public LocalTowedBodyConfigViewModel(LocalTowedBody localTowedBody, DialogButtons dialogButtons) : base(localTowedBody, dialogButtons)
        {
            this.localTowedBody = localTowedBody;
        }

        public override void UpdateFromModel()
        {
            base.UpdateFromModel();
            // Pages are added in this order on every refresh, on top of whatever
            // base.UpdateFromModel leaves in Items.
            Items.Add(new ConfigViewModel(Config));
            Items.Add(new GraphicsConfigViewModel(Config.GraphicsConfig));
        }
    }
}
