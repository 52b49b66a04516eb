/*
 * Takes a URL and returns a Task that can be awaited.
 */
using System.Threading.Tasks;

namespace ElleVo.Common.Interfaces
{
    public interface IWebViewLauncher
    {
        Task LaunchUrlAsync(string url);
    }
}
