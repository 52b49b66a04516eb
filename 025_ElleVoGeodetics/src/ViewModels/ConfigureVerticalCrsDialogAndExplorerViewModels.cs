/*
 * Two variants of the vertical CRS screen that differ only in the buttons passed to the base: OK
 * plus Cancel for the dialog, Close alone for the explorer.
 */
using ElleVo.Framework;

namespace ElleVo.Geodetics.ViewModels
{
	class ConfigureVerticalCrsDialogViewModel : ConfigureVerticalCrsViewModel
	{
		#region Constructor
		public ConfigureVerticalCrsDialogViewModel(Models.GeodesyModel model)
			: base(model, DialogButtons.Ok | DialogButtons.Cancel)
		{
		}
		#endregion // Constructor
	}

	class ConfigureVerticalCrsExplorerViewModel : ConfigureVerticalCrsViewModel
	{
		#region Constructor
		public ConfigureVerticalCrsExplorerViewModel(Models.GeodesyModel model)
			: base(model, DialogButtons.Close)
		{
		}
		#endregion // Constructor
	}
}
