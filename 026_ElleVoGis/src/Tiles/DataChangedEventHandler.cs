/*
 * Declares a generic event handler that receives a sender and typed data-changed event arguments.
 */
using ElleVo.Gis.Tiles;

namespace ElleVo.Gis.Tiles
{
    public delegate void DataChangedEventHandler<T>(object sender, DataChangedEventArgs<T> e);
}
