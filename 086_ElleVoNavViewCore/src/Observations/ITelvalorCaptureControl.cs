/*
 * Named async capture control: start with an optional line number and tag, then end, clear and
 * save.
 */
using ElleVo.Common.Interfaces;
using System.Threading.Tasks;

namespace ElleVo.NavViewCore.Observations {
    public interface ITelvalorCaptureControl : IUniqueName {

        Task StartCaptureAsync(string lineNumber = null, string lineTag = null);
        Task EndCaptureAsync();
        Task ClearCaptureAsync();
        Task SaveCaptureAsync();
    }
}
