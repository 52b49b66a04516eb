/*
 * Provides the configuration screen for a remote environmental with nothing to edit: HasChanges
 * always reports false, and SaveChanges and RevertChanges do nothing, so the dialog has nothing to
 * commit or undo.
 */
using ElleVo.ConnectionService.Environmental.Models;
using ElleVo.Framework;
namespace ElleVo.ConnectionService.Environmental.ViewModels
{
    internal class RemoteEnvironmentalConfigViewModel : SaveableScreen
    {
        private readonly RemoteEnvironmental remoteEnvironmental;
        public RemoteEnvironmentalConfigViewModel(Models.RemoteEnvironmental remoteEnvironmental, DialogButtons dialogButtons)
            : base(dialogButtons)
        {
            this.remoteEnvironmental = remoteEnvironmental;
        }
        public override bool HasChanges()
        {
            return false;
        }
        public override void SaveChanges()
        {
            // Do Nothing
        }
        public override void RevertChanges()
        {
            // Do Nothing
        }
    }
}
