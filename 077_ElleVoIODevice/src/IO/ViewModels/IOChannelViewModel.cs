/*
 * Base for channel settings screens, adding open-state flags and an Update hook, with dialog
 * buttons fixed to NoBrowse.
 */
namespace ElleVo.IODevice.IO.ViewModels
{
    public abstract class IOChannelViewModel : ElleVo.Framework.SaveableScreen
    {
        public abstract bool IsOpen { get; }
        public abstract bool IsNotOpen { get; }
        public abstract void Update();
        protected IOChannelViewModel() : base(ElleVo.Framework.DialogButtons.NoBrowse) { }
    }
}
