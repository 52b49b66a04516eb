/*
 * Adds a load lifecycle to the event store contract: LoadAsync receives the alarm service, web
 * service controller and MongoDB client, while Unload, IsLoaded and two events track the state.
 */
using System;
using System.Threading.Tasks;
using ElleVo.Alarm.Models;
using ElleVo.NetworkService.Models;
using MongoDB.Driver;


namespace ElleVo.Alarm.DataAbstractionLayer
{
    internal interface IAlarmDatabaseService : IAlarmDatabaseOperator
    {
        bool IsLoaded { get; }

        event EventHandler<System.EventArgs> Loaded;

        event EventHandler<System.EventArgs> Unloaded;

        Task LoadAsync(AlarmService alarmService, IWebServiceController webServiceController, MongoClient mongoClient);

        void Unload();
    }
}
