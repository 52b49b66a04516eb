using ElleVo.Framework;

namespace ElleVo.ConnectionService.DitGo.ViewModels
{
	/// <summary>
	/// Configuration of a DitGo shared from another instance: the name and cable bodies of
	/// DitGoConfigViewModel, without the local input configuration.
	/// </summary>
	internal class RemoteDitGoConfigViewModel : DitGoConfigViewModel
	{
		public RemoteDitGoConfigViewModel(RemoteDitGo remoteDitGo, DialogButtons dialogButtons) : base(remoteDitGo, dialogButtons)
		{
		}
	}
}
