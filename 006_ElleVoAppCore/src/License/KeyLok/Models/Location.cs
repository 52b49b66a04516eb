/*
 * Whether an IDongleImpl reaches a local dongle or a network dongle.
 */
namespace ElleVo.AppCore.License.KeyLok.Models
{
    enum Location
    {
        Local,
        Network
    }
}
