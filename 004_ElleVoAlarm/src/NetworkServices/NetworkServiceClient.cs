/*
 * The alarm network service client, registered under a fixed Guid and the name "Alarms". It owns
 * one AlarmSyncService data link and forwards load and unload to it. The Mongo client must be
 * injected before LoadAsync, since loading hands over whatever client the field holds at that
 * moment.
 */
using System;
using System.Threading.Tasks;

using ElleVo.Alarm.DataAbstractionLayer;
using ElleVo.Alarm.Models;
using ElleVo.Common.Helpers;
using ElleVo.NetworkService.Models;

using MongoDB.Driver;

namespace ElleVo.Alarm.NetworkServices
{
   internal class NetworkServiceClient : WebNetworkServiceClient, IMongoNetworkServiceClient
   {
      private readonly AlarmSyncService _alarmSyncService;
      private static readonly Guid ServiceId = new Guid("F7B96D94-D4E5-4D19-9037-AAB77E455FBE");
      private const string ServiceName = "Alarms";
      private const string ServiceDescription = "Alarm network service client";

      public NetworkServiceClient(AlarmService alarmService, IAlarmDatabaseService dataService, IWebServiceController networkDataService)
         : base(new UniqueName( ServiceId, ServiceName, ServiceDescription), networkDataService)
      {
         _alarmSyncService = new AlarmSyncService(alarmService, dataService, networkDataService);
         AddDataLink(_alarmSyncService);
      }

      public string DisplayName => ServiceName;

      public override async Task LoadAsync()
      {
         // A disabled client skips loading, but UnloadAsync forwards regardless.
         if (IsEnabled)
            await _alarmSyncService.LoadAsync(mongoClient);
      }

      public override Task UnloadAsync()
      {
         return _alarmSyncService.UnloadAsync();
      }

      private MongoClient mongoClient;

      public void InjectMongoClient(MongoClient client)
      {
         mongoClient = client;
      }
   }
}
