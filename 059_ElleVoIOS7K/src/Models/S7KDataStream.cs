/*
 * Names the four S7K data streams; S7KDevice.GetUdpPort returns its base port for every one of
 * them.
 */
namespace ElleVo.IO.S7K.Models;

internal enum S7KDataStream
{
    Bathymetry,
    SideScan,
    WaterColumn,
    Snippets
}
