/*
 * Applies a license to an AppConfiguration and returns a bool result.
 */
namespace ElleVo.AppCore.License.KeyLok.Models
{
    internal interface IRegisterMapVersion
    {
        bool ApplyLicense(AppConfiguration appConfiguration);
    }
}
