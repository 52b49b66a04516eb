/*
 * Wraps a field and buffers a timestamped copy of its value each time data arrives, until a
 * consumer drains the buffer with GetAndClearValues.
 */
using ElleVo.Common;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.NavViewCore.DataToObs.Models
{
    public class TimeStampedField
    {
        public TimeStampedField(IUniqueField field) 
        {
            values = new List<(DateTime dateTime, object value)>();

            this.Field = field;
            
        }

        public DateTime? TimeStamp { get; set; }
        public IUniqueField Field { get; set; }
        public FieldType FieldType => Field.FieldType;
        private List<(DateTime dateTime, object value)> values { get; }
        public List<(DateTime dateTime,object value)> GetAndClearValues()
        {
            // A copy is returned, so clearing the buffer afterwards does not empty the caller's
            // list.
            var list = values.ToList();
            values.Clear();
            return list;
        }
        public int ValueCount => values.Count;


        public void SetFieldString(DateTime dateTime,string data)
        {
            TimeStamp = dateTime;

            // Only MQTT field definitions parse the string. Other fields ignore it and record
            // their current value under the new timestamp.
            if(Field is ElleVo.Common.MqttFieldDefinition mqtt)
            {
                mqtt.SetFieldString(data);
            }
            
            values.Add((dateTime,Field.Value));
        }

    }
}
