/*
 * Chooses between the KeyLok and SoftwareKey license providers.
 */
namespace ElleVo.AppCore.License
{
    enum LicenseProviderType
    {
        KeyLok,
        SoftwareKey
    }
}
