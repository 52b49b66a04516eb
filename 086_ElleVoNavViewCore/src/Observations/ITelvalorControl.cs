/*
 * Named set of async commands: save, reset, stop, restart, begin comp with a suffix, end comp, new
 * data file with an optional line number and tag, and a new logging path.
 */
using ElleVo.Common.Interfaces;
using System.Threading.Tasks;

namespace ElleVo.NavViewCore.Observations {
    public interface ITelvalorControl : IUniqueName {

        Task SendSaveAsync();

        Task SendResetAsync();

        Task SendStopAsync();
        Task SendRestartAsync();
        Task SendBeginCompAsync(string suffix);
        Task SendEndCompAsync();
        Task SendNewDataFileAsync(string lineNumber = null, string lineTag = null);
        Task SendNewLoggingPathAsync(string path);
    }
}
