/*
 * Terminal page for a device with no editable state: it never reports changes, and saving and
 * reverting do nothing.
 */
using ElleVo.Framework;
using ElleVo.IODevice;

namespace ElleVo.IO.Lodestar.ViewModels
{
	public class TerminalViewModel : SaveableScreen
	{
		private Device device;

		public TerminalViewModel(Device device) : base(DialogButtons.SaveAndRevert)
		{
			DisplayName = "Terminal";
			this.device = device;
		}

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
