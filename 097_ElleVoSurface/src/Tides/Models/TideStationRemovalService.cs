/*
 * Removes a tide station and its records by the database id in a TideStationRemoveSpec, in a
 * synchronous or an asynchronous form. Each call opens its own data service and disposes it once
 * the removal ends. A null spec throws.
 */
using ElleVo.NavViewCore.Tides;
using System;
using System.Threading.Tasks;

namespace ElleVo.Surface.Tides.Models
{
    internal class TideStationRemovalService
    {
        private readonly IDataService dataService;

        public TideStationRemovalService(IDataService dataService)
        {
            if (dataService == null)
                throw new ArgumentNullException();
            this.dataService = dataService;
        }

        public TideStation RemoveTideStation(TideStationRemoveSpec tideStationToRemove)
        {
            if (tideStationToRemove == null)
                throw new ArgumentNullException();
            using (ITideDataService service = dataService.CreateTideDataService())
            {
                return service.RemoveTideStationWithRecords(tideStationToRemove.DbId);
            }
        }

        public async Task<TideStation> RemoveTideStationAsync(TideStationRemoveSpec tideStationToRemove)
        {
            if (tideStationToRemove == null)
                throw new ArgumentNullException();
            using (ITideDataService tideDataService = dataService.CreateTideDataService())
            {
                // Awaiting inside the using block keeps the service alive until the removal
                // finishes, rather than disposing it while the task is still running.
                return await tideDataService.RemoveTideStationWithRecordsAsync(tideStationToRemove.DbId);
            }
        }
    }
}
