/*
 * Configuration screen for a remote towed body. It keeps the body it was built for, reports no
 * changes, and its save and revert do nothing.
 */
using ElleVo.ConnectionService.TowedBody.Models;
using ElleVo.Framework;

namespace ElleVo.ConnectionService.TowedBody.ViewModels
{
    internal class RemoteTowedBodyConfigViewModel : SaveableScreen
    {
        public RemoteTowedBodyConfigViewModel(RemoteTowedBody remoteTowedBody, DialogButtons dialogButtons)
            : base(dialogButtons)
        {
            this.remoteTowedBody = remoteTowedBody;
        }

        private readonly RemoteTowedBody remoteTowedBody;

        public override bool HasChanges()
        {
            return false;
        }

        public override void SaveChanges()
        {
        }

        public override void RevertChanges()
        {
        }
    }
}
