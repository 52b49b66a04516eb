/*
 * Creates a tide station, and its records if any, from a TideStationCreationSpec through a data
 * service opened for the call and disposed afterwards.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ElleVo.NavViewCore.Tides;

namespace ElleVo.Surface.Tides.Models
{
    internal class TideStationCreationService
    {
        private readonly IDataService dataService;
        public TideStationCreationService(IDataService dataService)
        {
            if (dataService == null)
                throw new ArgumentNullException("dataService");
            this.dataService = dataService;
        }

        /// <summary>
        /// The station is added first and then read back by its Guid, because the records are
        /// stored against the integer TideStationId held by the store. With null or empty Records
        /// only the station is added. A null spec throws, and the instance built here is what gets
        /// returned.
        /// </summary>
        public async Task<TideStation> CreateTideStationAsync(TideStationCreationSpec tideStationToCreate)
        {
            if (tideStationToCreate == null)
                throw new ArgumentNullException();
            tideStationToCreate.Validate();
            using (ITideDataService service = dataService.CreateTideDataService())
            {
                TideStation tideStation = new TideStation()
                {
                    Id = tideStationToCreate.UniqueId,
                    Name = tideStationToCreate.Name,
                    Description = tideStationToCreate.Description,
                    IsUsed = tideStationToCreate.IsUsed,
                    StationType = tideStationToCreate.StationType
                };
                await service.AddTideStationAsync(tideStation);
                if (tideStationToCreate.Records != null && tideStationToCreate.Records.Any())
                {
                    TideStation dbSeries = service.GetTideStation(tideStation.Id);
                    await service.AddOrUpdateTideRecordsAsync(dbSeries.TideStationId, tideStationToCreate.Records);
                }
                return tideStation;
            }
        }
    }
}
