/*
 * Contract for applying dongle register contents to the configuration and reporting whether the
 * license holds.
 */
namespace ElleVo.AppCore.License.KeyLok.Models
{
	public interface IRegisterMapVersion
	{
		bool ApplyLicense(AppConfiguration appConfiguration);
	}
}
