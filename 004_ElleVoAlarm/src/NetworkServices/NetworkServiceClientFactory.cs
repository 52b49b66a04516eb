/*
 * MEF-exported factory that gets the alarm service and alarm database service through its
 * importing constructor and builds a new NetworkServiceClient around them for each web service
 * controller passed in.
 */
using System.ComponentModel.Composition;

using ElleVo.Alarm.DataAbstractionLayer;
using ElleVo.Alarm.Models;
using ElleVo.NetworkService.Models;

namespace ElleVo.Alarm.NetworkServices
{
   [Export(typeof(INetworkServiceClientFactory))]
   internal class NetworkServiceClientFactory : INetworkServiceClientFactory
   {
      private AlarmService alarmService;
      private IAlarmDatabaseService alarmDatabaseService;

      [ImportingConstructor]
      public NetworkServiceClientFactory(AlarmService alarmService, IAlarmDatabaseService databaseService)
      {
         this.alarmService = alarmService;
         this.alarmDatabaseService = databaseService;
      }

      public INetworkServiceClient CreateNetworkServiceClient(IWebServiceController networkDataService)
      {
         return new NetworkServiceClient(alarmService, alarmDatabaseService, networkDataService);
      }
   }
}
