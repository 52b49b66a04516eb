/*
 * Factory interface that supplies IAcceptCoordinates instances to its callers.
 */
using ElleVo.Common.Interfaces;

namespace ElleVo.ConnectionService.Interfaces
{
	public interface IAcceptCoordinatesFactory
	{
		IAcceptCoordinates CreateAcceptCoordinates();
	}
}
