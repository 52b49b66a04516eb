/*
 * Two sources, Command at zero and Message at one.
 */
namespace ElleVo.IO.Lodestar.Models
{
	enum XposObservationSource
	{
		Command,
		Message
	}
}
