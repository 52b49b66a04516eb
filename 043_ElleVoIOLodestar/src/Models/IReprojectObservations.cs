/*
 * Gives a reprojector in each direction between working and device coordinates, plus DeviceCrs.
 */
using ElleVo.Geodetics;

namespace ElleVo.IO.Lodestar.Models
{
	interface IReprojectObservations
	{
		IReprojector ReprojectorWorkingToDevice { get; }
		IReprojector ReprojectorDeviceToWorking { get; }
		int DeviceCrs { get; }
	}
}
