/*
 * Two methods with Direct at zero, in the same order as PressureDepthAidingMethodType.
 */
namespace ElleVo.IO.Lodestar.Models
{
	enum SvsAidingMethodType
	{
		Direct,
		NavSystem
	}
}
