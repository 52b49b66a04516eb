/*
 * Base for configuration sections that share one ILodestarIO link; by default, syncing with the
 * device does nothing.
 */
namespace ElleVo.IO.Lodestar.Config
{
    using System.Threading.Tasks;

    internal abstract class ConfigSection
    {
        protected ConfigSection(ILodestarIO io)
        {
            Io = io;
        }

        public ILodestarIO Io { get; }

        public virtual Task SyncWithDeviceAsync()
        {
            return Task.CompletedTask;
        }
    }
}
