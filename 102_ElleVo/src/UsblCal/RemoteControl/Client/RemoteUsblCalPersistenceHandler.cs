/*
 * Persists calibration edits by turning them into gRPC request messages and awaiting the server
 * call. Each message is stamped with the database id given at construction. A config save sends
 * the converted DTO. An epoch save batches every changed item into one update request, whether the
 * items are processing-side epochs or archive-side records. Beacon and station creation send the
 * items and return the server's reply converted back from DTOs.
 */
using ElleVo.DataArchive.DataModels;
using ElleVo.RemoteControl.GrpcUsbl;
using ElleVo.UsblCal.Models;
using Google.Protobuf.WellKnownTypes;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ElleVo.UsblCal.RemoteControl.Client
{
    public class RemoteUsblCalPersistenceHandler : IUsblCalPersistenceHandler
    {
        private RemoteUsblCal.RemoteUsblCalClient client;

        public RemoteUsblCalPersistenceHandler(RemoteUsblCal.RemoteUsblCalClient client, int databaseId)
        {
            this.client = client;
            DatabaseId = databaseId;
        }

        public async Task SaveChangesAsync(UsblCalProcessingConfig config)
        {
            UsblCalProcessingConfigDto configDto = config.ToDto();
            // The id is written after ToDto, so it overrides any value ToDto set and always names
            // this handler's database.
            configDto.DatabaseId = DatabaseId;
            await client.SaveChangesAsync(configDto);
        }

        /// <summary>
        /// Set once in the constructor and put on every request this handler sends.
        /// </summary>
        public int DatabaseId { get; }


        public async Task SaveEpochChangesAsync(List<UsblEpoch> changedItems)
        {
            UsblDataUpdateRequest request = new UsblDataUpdateRequest();
            request.DatabaseId = DatabaseId;
            // Each epoch becomes one change record, and an empty list still sends a request with
            // no observations. Sigmas go out in metres. The time stamp is read from TimeController
            // per item while AddRange enumerates the Select, so records in one batch can differ
            // slightly. Timestamp.FromDateTime accepts only UTC-kind values.
            request.Observations.AddRange(changedItems.Select(s => new UsblExChanges()
            {
                UsblObsId = s.DbId,
                IsUsed = s.IsUsed,
                ModifiedTime = Timestamp.FromDateTime(Common.Time.TimeController.UtcNow),
                SigmaX = s.SigmaObservedX.Metres,
                SigmaY = s.SigmaObservedY.Metres,
                SigmaZ = s.SigmaObservedZ.Metres
            }
            ));
            await client.SaveEpochChangesAsync(request);
        }

        /// <summary>
        /// Sends archive-side edit records in a single request, as the epoch overload does: a
        /// rejected record travels as not used, and its sigmas as they are (none as 0).
        /// </summary>
        public async Task SaveEpochChangesAsync(List<UsblObsEx> changedItems)
        {
            UsblDataUpdateRequest request = new UsblDataUpdateRequest();
            request.DatabaseId = DatabaseId;
            // A record whose Rejected is null is sent as used, because GetValueOrDefault gives
            // false and the value is negated. For example, Rejected null gives IsUsed true, and
            // Rejected true gives IsUsed false.
            request.Observations.AddRange(changedItems.Select(s => new UsblExChanges()
            {
                UsblObsId = s.UsblObsId,
                IsUsed = !s.Rejected.GetValueOrDefault(),
                ModifiedTime = Timestamp.FromDateTime(Common.Time.TimeController.UtcNow),
                SigmaX = s.SigmaX.GetValueOrDefault(),
                SigmaY = s.SigmaY.GetValueOrDefault(),
                SigmaZ = s.SigmaZ.GetValueOrDefault()
            }));
            await client.SaveEpochChangesAsync(request);
        }

        /// <summary>
        /// The server stores the beacons and answers them with their new ids.
        /// </summary>
        public async Task<List<BeaconReferenceConfig>> CreateBeaconsAsync(int calibrationId, IEnumerable<BeaconReferenceConfig> items)
        {
            var request = new CreateBeaconsRequest { DatabaseId = DatabaseId, CalibrationId = calibrationId };
            request.Beacons.AddRange(items.Select(s => s.ToDto()));
            var reply = await client.CreateBeaconsAsync(request);
            // The result is built from the reply, not from the items passed in, so its count and
            // order are whatever the server returns.
            return reply.Beacons.Select(s => s.FromDto()).ToList();
        }

        /// <summary>
        /// The server stores the stations and answers them with their new ids.
        /// </summary>
        public async Task<List<StationDataConfig>> CreateStationsAsync(int calibrationId, IEnumerable<StationDataConfig> items)
        {
            var request = new CreateStationsRequest { DatabaseId = DatabaseId, CalibrationId = calibrationId };
            request.Stations.AddRange(items.Select(s => s.ToDto()));
            var reply = await client.CreateStationsAsync(request);
            // As with beacons, callers must take the ids from this returned list; the input items
            // are not updated.
            return reply.Stations.Select(s => s.FromDto()).ToList();
        }
    }
}
