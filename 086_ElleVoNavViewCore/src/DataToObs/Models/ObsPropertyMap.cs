/*
 * Binds one configured observation property to an optional buffered field. GetValues and
 * ValueCount expose the field's samples and treat a missing field as empty. Value supplies the
 * value used when a property has no sample for an index.
 */
using ElleVo.Common.Time;
using System;
using System.Collections.Generic;

namespace ElleVo.NavViewCore.DataToObs.Models
{
    public class ObsPropertyMap
    {
        public ObsPropertyMap(ObsPropertyMapConfigBase config, TimeStampedField field)
        {
            this.config = config;
            Field = field; 

        }

        readonly ObsPropertyMapConfigBase config;

        public object DefaultItem => config.DefaultItem;
        public string Name => config.PropertyName;
        public TimeStampedField Field { get; }

        public List<(DateTime dateTime, object value)> GetValues()
        {
            // Draining clears the field's buffer, so each sample is returned only once.
            return Field?.GetAndClearValues() ?? new List<(DateTime dateTime, object value)>();
        }

        public int ValueCount => Field?.ValueCount ?? 0;

        public DateTime? Timestamp => this.Field.TimeStamp;
        public TimeSpan? SystemTime
        {
            get
            {
                if(!Timestamp.HasValue)
                {
                    return null;
                }
                return TimeController.SystemFromUtc(Timestamp.Value);
            }
        }

        public object Value
        {
            get
            {
                // Observation-sourced properties read the live field value, which is null when no
                // field is bound. Any other source type returns the configured default.
                switch (config.SourceType)
                {
                    case ObsPropertyMapSourceType.Observation:
                        return Field?.Field.Value;
                    default:
                        return DefaultItem;
                }
            }
        }
    }


}
