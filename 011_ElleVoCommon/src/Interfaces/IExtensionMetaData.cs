/*
 * Extension metadata made up of an integer level and a license group name.
 */
namespace ElleVo.Common.Interfaces
{
    public interface IExtensionMetaData
    {
        int Level { get; }
        string LicenseGroup { get; }
    }
}
