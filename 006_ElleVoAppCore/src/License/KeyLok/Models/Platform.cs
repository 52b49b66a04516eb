/*
 * The process bitness an IDongleImpl targets: x86 or x64.
 */
namespace ElleVo.AppCore.License.KeyLok.Models
{
    enum Platform
    {
        x86,
        x64
    }
}
