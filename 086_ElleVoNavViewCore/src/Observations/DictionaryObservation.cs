/*
 * Collects string key/value pairs under one system time, starting from an empty dictionary, and
 * renders them as a comma-separated status line in the same form as CompoundObservation.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.LocalizedResources;
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace ElleVo.NavViewCore.Observations
{
    [DataContract]
    [DisplayName("Dictionary")]
    public class DictionaryObservation : Observation
    {
        public DictionaryObservation(TimeSpan systemTime)
            : base(systemTime)
        {
            // Starting empty lets ToString work on a fresh instance, but the public setter can
            // still replace the dictionary, including with null, which makes the ToString loop
            // throw.
            Dictionary = new Dictionary<string, string>();
        }

        public override string DisplayName
        {
            get { return Strings.Dictionary; }
        }

        public Dictionary<string, string> Dictionary { get; set; }

        [Browsable(false)]
        public IUniqueName Source { get; set; }

        public override ObservationViewModel GetViewModel()
        {
            return new DictionaryObservationViewModel(this);
        }

        public override string ToString(string format = "f")
        {
            // Produces "Status,", the UTC time as HH:mm:ss.fff and a comma, then "key,value," for
            // each entry in enumeration order. An empty dictionary yields only the prefix with its
            // trailing comma.
            string tmp_str = $"Status,{TimeController.UtcFromSystem(SystemTime).ToString("HH:mm:ss.fff")},";

            foreach (var pair in Dictionary)
            {
                tmp_str += $"{pair.Key},{pair.Value},";
            }
            return tmp_str;
        }
    }
}
