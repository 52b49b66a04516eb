/*
 * Keeps a set of field-to-observation maps in step with a collection config, registering each
 * map's data source as a child of the collection's data source. ApplyConfig reconciles the maps by
 * id, so the constructor and later updates follow the same path.
 */
using ElleVo.Common.Extensions;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.NavViewCore.DataToObs.Models
{
    public class DataToObsCollection
    {

        Dictionary<Guid, TimeStampedField> fields;
        DataToObsCollectionConfig config;


        public DataToObsCollection(DataSource dataSource, DataToObsCollectionConfig config,
            Dictionary<Guid, TimeStampedField> fields)
        {
            this.DataSource = dataSource;
            this.config = config;
            this.fields = fields;
            this.Maps = new List<DataToObs>();
            ApplyConfig(config, fields);
        }


        public DataSource DataSource { get; }
        public List<DataToObs> Maps { get; }

        void AddMap(DataToObs item)
        {
            Maps.Add(item);
            DataSource.AddChild(item.DataSource);
        }

        void RemoveMap(DataToObs item)
        {
            Maps.Remove(item);
            DataSource.RemoveChild(item.DataSource);
        }

        public void ApplyConfig(DataToObsCollectionConfig updatedConfig, Dictionary<Guid, TimeStampedField> fields)
        {

            config = updatedConfig;
            // The join is copied to an array first, so adding or removing maps inside the loop
            // does not change the sequence being enumerated.
            foreach (var (map, item) in Maps.FullOuterJoin(updatedConfig.Maps, (e, n) => e.Id == n.Id).ToArray())
            {
                // Ids found only in the new config create maps, and ids found in both update the
                // existing map in place. Ids found only in Maps are removed together with their
                // child data source.
                if (map == null && item != null)
                {
                    AddMap(DataToObs.Create(item, fields));
                }
                else if (map != null && item != null)
                {
                    map.UpdateConfig(item, fields);
                }
                else if (map != null && item == null)
                {
                    RemoveMap(map);
                }
            }
        }
    }

}
