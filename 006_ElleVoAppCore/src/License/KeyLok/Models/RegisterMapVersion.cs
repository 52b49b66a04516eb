/*
 * Register layout versions stored as 16-bit values, 0 and 1.
 */
namespace ElleVo.AppCore.License.KeyLok.Models
{
    public enum RegisterMapVersion : ushort
    {
        Version0 = 0x0000,
        Version1 = 0x0001
    }
}
