using System;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Helpers;

namespace ElleVo.Alarm.DataAbstractionLayer
{
    /// <summary>
    /// Maps alarms between the stored record and the models. An alarm owned by this station comes
    /// back as the model that evaluates it; one owned by another station as a RemoteAlarm, which
    /// only mirrors that station's events.
    /// </summary>
    internal static class AlarmExtensions
    {
        /// <summary>
        /// The key under which an id is stored (see ItemKeyExtensions).
        /// </summary>
        public static string GetItemKey(Guid id)
        {
            return ItemKeyExtensions.GetItemKey(id);
        }

        public static RealTimeAlarm FromModel(this Models.RealTimeAlarm model, string stationId)
        {
            return new RealTimeAlarm
            {
                Id = model.Id.GetItemKey(),
                Type = nameof(Models.RealTimeAlarm),
                Name = model.Name,
                Description = model.Description,
                ParentId = model.ParentId.GetItemKey(),
                OwningStation = stationId,
                SequenceNumber = model.SequenceNumber,
                DataSourceElement = model.DataMonitor.ToXElement("DataMonitor").ToString(),
                DefaultResult = model.DefaultResult.FromModel(),
                Conditions = model.ConditionResults.Select(c => c.FromModel()).ToList(),
                Version = model.Version,
            };
        }

        public static RealTimeAlarm FromModel(this Models.EmbeddedAlarm model, string stationId)
        {
            return new RealTimeAlarm
            {
                Id = model.Id.GetItemKey(),
                Type = nameof(Models.EmbeddedAlarm),
                Name = model.Name,
                Description = model.Description,
                ParentId = model.ParentId.GetItemKey(),
                OwningStation = stationId,
                SequenceNumber = model.SequenceNumber,
                DefaultResult = model.DefaultResult.FromModel(),
                Conditions = model.ConditionResults.Select(c => c.FromModel()).ToList(),
                Version = model.Version,
            };
        }

        /// <summary>
        /// Embedded alarms of this station are made by the modules that own them, so their records
        /// give null here.
        /// </summary>
        public static Models.IAlarm ToModel(this RealTimeAlarm dbItem, string localStationId, string stationName)
        {
            var source = new UniqueName(dbItem.Id.GetItemGuid(), dbItem.Name, dbItem.Description);
            var conditions = (dbItem.Conditions ?? new System.Collections.Generic.List<ConditionResult>()).Select(c => c.ToModel()).ToList();
            var defaultResult = dbItem.DefaultResult?.ToModel() ?? new Models.AlarmResults();

            if (dbItem.OwningStation != localStationId)
            {
                return new Models.RemoteAlarm(source)
                {
                    OwningStation = stationName,
                    ParentId = dbItem.ParentId.GetItemGuid(),
                    SequenceNumber = dbItem.SequenceNumber,
                    Version = dbItem.Version,
                    DefaultResult = defaultResult,
                    ConditionResults = conditions,
                };
            }

            if (dbItem.Type != nameof(Models.RealTimeAlarm))
                return null;

            var alarm = Models.RealTimeAlarm.Create(source);
            alarm.WithConditions(conditions);
            alarm.ParentId = dbItem.ParentId.GetItemGuid();
            alarm.SequenceNumber = dbItem.SequenceNumber;
            alarm.Version = dbItem.Version;
            alarm.DefaultResult = defaultResult;
            if (!string.IsNullOrEmpty(dbItem.DataSourceElement))
                alarm.StoreDataMonitorElementForDeferredLoading(XElement.Parse(dbItem.DataSourceElement));
            return alarm;
        }
    }
}
