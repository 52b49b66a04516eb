/*
 * Converts a condition rule between its domain model and its storage record. Name, description,
 * sequence number and condition are copied directly, and the nested alarm results are handed to
 * the AlarmResultsExtensions mappers.
 */
using System;
namespace ElleVo.Alarm.DataAbstractionLayer
{
    internal static class ConditionResultExtensions
    {
        public static ConditionResult FromModel(this ElleVo.Alarm.Models.ConditionResult model)
        {
            ConditionResult newItem = new ConditionResult
            {
                Id = model.Id.GetItemKey(),
                Name = model.Name,
                Description = model.Description,
                SequenceNumber = model.SequenceNumber,
                Condition = model.Condition,
                Results = model.Results.FromModel()
            };

            return newItem;
        }

        public static ElleVo.Alarm.Models.ConditionResult ToModel(this ConditionResult dbItem)
        {
            ElleVo.Alarm.Models.ConditionResult newItem = new(new Common.Helpers.UniqueName(dbItem.Id.GetItemGuid(), dbItem.Name, dbItem.Description))
            {
                SequenceNumber = dbItem.SequenceNumber,
                Condition = dbItem.Condition,
                Results = dbItem.Results.ToModel()
            };

            return newItem;
        }
    }
}
