/*
 * Links a list of generic items to a data source and a data-to-observation publisher. Each
 * incoming row of string values is stored in the items' timestamped fields by position, and then
 * each publisher map is asked to publish. Config updates rebuild the items, and ApplyConfig passes
 * their fields to the publisher, keyed by item Id.
 */
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.Linq;

namespace ElleVo.NavViewCore.DataToObs.Models
{
   public class GenericDataStrategy
{

    public GenericDataStrategy(IUniqueName parent, string name, GenericStrategyConfig config)
    {
        // The data source is named inside the parent's Id namespace.
        var uniqueName = UniqueName.CreateForNamespace(parent.Id, name);
        DataSource = DataSourceFactory.Create(uniqueName);
        UpdateConfig(config);

        // UpdateConfig has to run first because GenericItems supplies the field dictionary, and
        // duplicate item Ids make ToDictionary throw.
        DataToObservationPublisher = new DataToObsCollection(DataSource, Config.DataToObsCollectionConfig,
            GenericItems.ToDictionary(s => s.Config.Id, s => s.Field));
    }

    public DataSource DataSource { get; set; }
    public GenericStrategyConfig Config { get; set; }

    public List<GenericItem> GenericItems { get; set; }
    private DataToObsCollection DataToObservationPublisher { get; set; }

    public void UpdateConfig(GenericStrategyConfig config)
    {
        Config = new GenericStrategyConfig(config);
        GenericItems = Config.ItemConfigList.Select(s => new GenericItem(s)).ToList();
    }
    /// <summary>
    /// Only the item list is replaced here, so the publisher keeps the old fields until ApplyConfig
    /// is called.
    /// </summary>
    public void UpdateConfig(List<GenericItemConfig> tags)
    {
        Config.ItemConfigList = new List<GenericItemConfig>(tags.Select(s => new GenericItemConfig(s)));
        GenericItems = Config.ItemConfigList.Select(s => new GenericItem(s)).ToList();
    }

    public void ApplyConfig()
    {
        DataToObservationPublisher.ApplyConfig(Config.DataToObsCollectionConfig,
                GenericItems.ToDictionary(s => s.Config.Id, s => s.Field));
    }


    // add new data to each tag - and publish observations if applicable
    public void HandleData(TimeSpan systemTime, List<string> data)
    {
        try
        {
            // Value i goes to item i. For example, five values and three items store the first
            // three values and drop the rest, while two values leave the third item unchanged.
            for (int i = 0; i < data.Count; i++)
            {
                if (GenericItems.Count > i)
                {
                    var tag = GenericItems[i];
                    var utcTime = Common.Time.TimeController.UtcFromSystem(systemTime);
                    tag.AddData(utcTime, data[i]);
                }
            }

            // send any data to observations
            foreach (var map in DataToObservationPublisher.Maps)
            {
                map.Publish();
            }


        }
        catch (Exception ex)
        {
            // An exception ends the work on this row, but items already updated keep their new
            // data.
            Trace.WriteLine("Error handling IMCA Aux data " + ex.ToString());
        }

    }
}
}
