/*
 * Tells the master head from the slave head, each drawn as its own chart series.
 */
namespace ElleVo.IO.QuavevikEvnevio
{
    internal enum ProfileSource
    {
        Master = 0,
        Slave = 1
    }
}
