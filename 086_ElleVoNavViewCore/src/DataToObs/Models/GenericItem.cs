/*
 * Turns one item config into a timestamped field. The field definition is built from the config,
 * and AddData writes each timestamped string value into that field, which the strategy passes to
 * its publisher.
 */
using ElleVo.Common;
using ElleVo.Common.Helpers;
using System;
using System.Dynamic;
using ElleVo.Common.Reports;
using System.Threading.Channels;
using ElleVo.Common.Interfaces;

namespace ElleVo.NavViewCore.DataToObs.Models
{
   public class GenericItem
{
    public GenericItem(GenericItemConfig config)
    {
        Config = config;
        ApplyConfig();
    }
    public Guid Id { get => Config.Id; }
    public string Name { get => Config.Name; }
    public string Description { get => Config.Description; }
    public GenericItemConfig Config { get; set; }
    private void ApplyConfig()
    {
        // Multiplier is the reciprocal of Scale, so a Scale of 100 gives 0.01. The field Id is
        // derived from the item Id.
        var defn = new MqttFieldDefinition(Config.FieldType)
        {
            Id = GuidUtility.Create(Config.Id, "Field"),
            UnitName = Config.UnitName,
            Multiplier = 1.0 / Config.Scale
        };

        defn.UpdateField();
        field = new TimeStampedField(defn);
    }


    private TimeStampedField field;
    public TimeStampedField Field => field;
    private bool HasData;

    public void AddData(DateTime timeStamp, string data)
    {
        // The raw string is passed on unchanged, and the field handles its conversion.
        field.SetFieldString(timeStamp, data);
        HasData = true;
    }
}

}
