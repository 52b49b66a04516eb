/*
 * Builds typed observations from the samples buffered on each mapped field and publishes them.
 * GetObservations drains every property's buffer, lines the samples up by index and creates one T
 * per index by reflection, so T needs a constructor taking a timestamp followed by one value per
 * property in mapping order. Publish sends each result to the typed data source.
 */
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.NavViewCore.DataToObs.Models
{
    public class DataToObs<T> : DataToObs where T: Observation
    {
        public DataToObs(DataToObsConfig config, Dictionary<Guid, TimeStampedField> fields) : base(config,fields)
        {
            DataSource = DataSource<T>.Create(new ElleVo.Common.Helpers.UniqueName(config.Id, config.Name));
        }


        public List<T> GetObservations()
        {
            // If we are missing any fields from the table
            if (Properties.Any(s => s.Value == null))
            {
                // Returning here leaves every buffer undrained, so samples keep waiting until all
                // fields are present.
                return null;
            }

            var observations = new List<T>();
            int maxvalues = 0;
            Dictionary<ObsPropertyMap, List<(DateTime, object)>> values = new Dictionary<ObsPropertyMap, List<(DateTime, object)>>();
            foreach (var property in Properties)
            {
                if (property.ValueCount > maxvalues)
                    maxvalues = property.ValueCount;

                values.Add(property, property.GetValues());
            }

            // Example: property A holds two samples and B holds one, so maxvalues is 2. Row 0 gets
            // A[0] and B[0], and row 1 gets A[1] and B's current Value.
            for (int i = 0; i < maxvalues; i++)
            {
                DateTime? dateTime = null;
                List<object> args = new List<object>();
                foreach (var item in values)
                {
                    if (item.Value.Count > i)
                    {
                        // The first property with an i-th sample supplies the row's timestamp,
                        // which is converted to system time and placed before all the values.
                        if (!dateTime.HasValue)
                        {
                            dateTime = item.Value[i].Item1;
                            args.Insert(0, ElleVo.Common.Time.TimeController.SystemFromUtc(dateTime.Value));
                        }
                        var val = item.Value[i].Item2;
                        args.Add(val);
                    }
                    else
                    {
                        args.Add(item.Key.Value);
                    }
                }


                T obs = (T)Activator.CreateInstance(typeof(T), args.ToArray());
                observations.Add(obs);
            }

            return observations;
        }

        public override void Publish()
        {
            var obs = GetObservations();
            
            if(obs!=null)
            {
                foreach(var o in obs)
                {
                    (DataSource as DataSource<T>)?.Publish(o);
                }
                    
            }
        }
    }
}
