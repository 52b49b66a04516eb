/*
 * Five switching methods numbered zero to four; Disable is the default zero.
 */
namespace ElleVo.IO.Lodestar.Models
{
	enum SwitchingMethod
	{
		Disable,
		ElevationThreshold,
		PrioritySubsea,
		PriortySurface,
		Manual
	}
}
