/*
 * Offline exchange: generate a request string, then process the response string.
 */
namespace ElleVo.AppCore.License.SoftwareKey.Models
{
    interface IOfflineRequest
    {
        string GenerateRequest();

        void ProcessResponse(string response);
    }
}
