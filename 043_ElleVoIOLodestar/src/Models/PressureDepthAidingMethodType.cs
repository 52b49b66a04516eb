/*
 * Two methods; Direct is zero here, the reverse of PositionAidingMethodType.
 */
namespace ElleVo.IO.Lodestar.Models
{
	enum PressureDepthAidingMethodType
	{
		Direct,
		NavSystem
	}
}
