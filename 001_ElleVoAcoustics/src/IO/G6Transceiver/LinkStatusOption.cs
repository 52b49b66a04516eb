/*
 * Link status options with fixed integer values 0 to 3.
 */
namespace ElleVo.Acoustics.IO.G6Transceiver
{
    public enum LinkStatusOption
    {
        Header = 0,
        CIS = 1,
        IIS = 2,
        HPR = 3,
    }
}
