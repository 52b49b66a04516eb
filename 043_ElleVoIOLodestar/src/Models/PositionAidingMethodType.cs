/*
 * Two aiding methods; NavSystem is zero here, unlike in PressureDepthAidingMethodType.
 */
namespace ElleVo.IO.Lodestar.Models
{
	enum PositionAidingMethodType
	{
		NavSystem,
		Direct
	}
}
