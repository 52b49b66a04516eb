/*
 * Lists an SD port with its name and id, e.g. "SD <name> (<id>)". It has no editable settings, so
 * it never reports changes and save and revert do nothing.
 */
using System.Threading.Tasks;
using ElleVo.Common.ViewModel;
using ElleVo.IO.Lodestar.Config;

namespace ElleVo.IO.Lodestar.ViewModels
{
    internal class SdPortViewModel : PortViewModel
    {
        public SdPortViewModel(SdPort port) : base(port)
        {
            SdPort = port;
        }

        public SdPort SdPort { get; }

        public override string PortName => $"SD {SdPort.Name} ({SdPort.Id})";

        public override bool HasChanges() => false;

        public override Task SaveChangesAsync() => Task.CompletedTask;

        public override void RevertChanges()
        {
        }
    }
}
