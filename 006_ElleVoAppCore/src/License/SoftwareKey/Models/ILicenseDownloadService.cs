/*
 * Fetches a license file by id and password, in awaitable and blocking forms, returning a string.
 */
using System.Threading.Tasks;

namespace ElleVo.AppCore.License.SoftwareKey.Models
{
    interface ILicenseDownloadService
    {
        Task<string> DownloadLicenseFileAsync(int licenseId, string password);
        string DownloadLicenseFile(int licenseId, string password);
    }
}
