/*
 * Extends the DitGo connection dialog with a config sub-screen. Each time the base refreshes from
 * the model, a new ConfigViewModel is built over Config and a change notification lets the view
 * rebind to it; the property stays null until UpdateFromModel first runs.
 */
using Caliburn.Micro;
using ElleVo.ConnectionService.DitGo.Models;
using ElleVo.Framework;

namespace ElleVo.ConnectionService.DitGo.ViewModels
{
	#region LocalDitGoConfigViewModel class

	/// <summary>
	/// Adds to DitGoConfigViewModel Configuration (cable bodies)
	/// </summary>
	internal class LocalDitGoConfigViewModel : DitGoConfigViewModel
	{
		private readonly LocalDitGo localDitGo;

		/// <summary>
		/// Constructor
		/// </summary>
		public LocalDitGoConfigViewModel(LocalDitGo localDitGo, DialogButtons dialogButtons) : base(localDitGo,dialogButtons)
		{
			this.localDitGo = localDitGo;
		}

		public Screen? ConfigViewModel { get; private set; }

		public override void UpdateFromModel()
		{
			base.UpdateFromModel();
			ConfigViewModel = new ConfigViewModel(Config);
			NotifyOfPropertyChange(nameof(ConfigViewModel));
		}
	}
}
#endregion LocalDitGoConfigViewModel class 
