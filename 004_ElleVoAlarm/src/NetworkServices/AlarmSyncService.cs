/*
 * A data link that loads alarm data through the alarm database service when the link is enabled
 * and unloads it when it is disabled. Its id, name and description are taken from the alarm
 * service. The Mongo client passed to LoadAsync is kept, so a later re-enable reloads with the
 * same client.
 */
using System;
using System.Threading.Tasks;
using System.Windows;

using ElleVo.Alarm.DataAbstractionLayer;
using ElleVo.Alarm.Models;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.Common.Interfaces;
using ElleVo.NetworkService.Models;

using MongoDB.Driver;

namespace ElleVo.Alarm.NetworkServices
{
   internal class AlarmSyncService : MasterDataLink
   {
      private readonly IWebServiceController _webServiceController;
      private readonly IAlarmDatabaseService _alarmDatabaseService;
      private readonly AlarmService _alarmService;

      private MongoClient _mongoClient;

      public AlarmSyncService(
         AlarmService alarmService, 
         IAlarmDatabaseService alarmDatabaseService, 
         IWebServiceController webServiceController)
         : base(webServiceController.JobRunner)
      {
         _alarmService = alarmService;
         _alarmDatabaseService = alarmDatabaseService;
         _webServiceController = webServiceController;

      }

      public override Guid Id => _alarmService.Id;
      public override string Name => _alarmService.Name;
      public override string Description => _alarmService.Description;

      protected override void OnIsEnabledChanged()
      {
         // The load or unload runs on the thread pool and is not awaited, so base handling goes on
         // at once; any exception ends up in lastMessage.
         Task.Run(HandleEnabledChanged);
            
         base.OnIsEnabledChanged();
      }

      private async Task HandleEnabledChanged()
      {
         try
         {
            if (IsEnabled)
               await LoadAsync(_mongoClient);
            else
               await UnloadAsync();
         }
         catch (Exception e)
         {
            lastMessage = e.Message;
         }
      }

      public async Task LoadAsync(MongoClient mongoClient)
      {
         // Stored even while disabled, so enabling later can use it; before any LoadAsync call the
         // field is null.
         _mongoClient = mongoClient;

         // Only an enabled link loads; on success it reports the link OK with the "Sync alerts"
         // message.
         if (IsEnabled)
         {
            
            await _alarmDatabaseService.LoadAsync(_alarmService, _webServiceController, mongoClient);
            lastMessage =  "Sync alerts";
            IsLinkOk = true;
         }
      }

      /// <summary>
      /// The unload is synchronous, so an already completed task is returned.
      /// </summary>
      public Task UnloadAsync()
      {
         _alarmDatabaseService.Unload();
         return Task.CompletedTask;
      }

      protected override void OnCleanup()
      {
      }
   }
}
