/*
 * Base class for the field-to-observation maps. Create picks the generic subclass that matches the
 * configured observation type, and UpdateConfig rebuilds the property list from the config,
 * binding each property to its source field. Publish does nothing here; the generic subclass
 * overrides it.
 */
using ElleVo.Common;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Windows;


namespace ElleVo.NavViewCore.DataToObs.Models
{
    public class DataToObs
    {
        DataToObsConfig config;
        public static DataToObs Create(DataToObsConfig config,Dictionary<Guid,TimeStampedField> fields)
        {
            // Reflection calls the generic subclass constructor, which expects exactly this config
            // and field dictionary.
            return (DataToObs)Activator.CreateInstance(typeof(DataToObs<>).MakeGenericType(config.ObservationType),new object[] { config,fields });
        }

        protected DataToObs(DataToObsConfig config, Dictionary<Guid, TimeStampedField> tags)
        {
            Properties = new List<ObsPropertyMap>();
            this.config = config;
            UpdateConfig(config, tags);
        }

        public Guid Id => config.Id;
        public string Name => config.Name;
        public DataSource DataSource { get; set; }
        public List<ObsPropertyMap> Properties { get; }


        #region Update

        public void UpdateConfig(DataToObsConfig config, Dictionary<Guid, TimeStampedField> tags)
        {
            this.config = config;
            Properties.Clear();
            foreach (ObsPropertyMapConfigBase c in config.Properties)
            {
                // A property whose source id has no field gets a null field. If that property
                // reads from an observation, its Value is then null, and GetObservations returns
                // null.
                if (tags.TryGetValue(c.Source, out TimeStampedField field))
                {
                    Properties.Add(new ObsPropertyMap(c, field));
                }
                else
                {
                    Properties.Add(new ObsPropertyMap(c, null));
                }
            }
        }

        public virtual void Publish()
        {

        }

        #endregion
    }
}
