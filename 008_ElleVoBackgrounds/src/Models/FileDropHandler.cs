/*
 * Passes each file dropped on the map to the background service, one after another.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using ElleVo.Maps;

namespace ElleVo.Backgrounds.Models
{
    public class FileDropHandler: IMapFileDropHandler
    {
        private readonly IMapBackgroundService mapBackgroundService;

        /// <summary>
        /// Constructor.
        /// </summary>
        [ImportingConstructor]
        public FileDropHandler(IMapBackgroundService mapBackgroundService)
        {
            this.mapBackgroundService = mapBackgroundService;
        }

        /// <summary>
        /// The file drop files to import.
        /// </summary>
        /// <param name="files"></param>
        /// <returns></returns>
        public Task ProcessFilesAsync(string[] files)
        {
            // AddFile runs synchronously for every path, so the returned task is already complete;
            // an exception from AddFile stops the remaining files.
            foreach (var file in files)
            {
                this.mapBackgroundService.AddFile(file);
            }
            
            return Task.CompletedTask;
        }
    }
}
