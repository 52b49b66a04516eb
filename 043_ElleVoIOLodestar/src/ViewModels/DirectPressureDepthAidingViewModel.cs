/*
 * Subclasses the elevation-aiding section view model without adding members or behavior.
 */
using Caliburn.Micro;

using ElleVo.IO.Lodestar.Models;


namespace ElleVo.IO.Lodestar.ViewModels
{
	internal class DirectPressureDepthAidingViewModel : ElevationAidingSectionViewModel
	{
		/// <summary>
		/// Passes both arguments unchanged to the base constructor.
		/// </summary>
		public DirectPressureDepthAidingViewModel(ElevationAidingConfig config, LodestarSystem lodestarSystem) : base(config, lodestarSystem)
		{

		}
	}
}
