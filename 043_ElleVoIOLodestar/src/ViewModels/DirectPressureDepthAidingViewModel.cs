using Caliburn.Micro;

using ElleVo.Commands;
using ElleVo.IO.Lodestar.Models;
using ElleVo.Presentation.Interaction;
using ElleVo.Utilities;

using ElleVo.Resources.ExtendedProperties;

namespace ElleVo.IO.Lodestar.ViewModels
{
	/// <summary>
	/// Declares no members of its own beyond this constructor, so all section behaviour comes from
	/// ElevationAidingSectionViewModel.
	/// </summary>
	internal class DirectPressureDepthAidingViewModel : ElevationAidingSectionViewModel
	{
		public DirectPressureDepthAidingViewModel(ElevationAidingConfig config, LodestarSystem lodestarSystem) : base(config, lodestarSystem)
		{

		}
	}
}
