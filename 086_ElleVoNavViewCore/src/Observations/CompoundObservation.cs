/*
 * Wraps a caller-supplied map of named values under one system time and renders it as a
 * comma-separated status line. The constructor stores the caller's dictionary reference itself, so
 * later changes made through that reference show up here.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace ElleVo.NavViewCore.Observations
{
    [DataContract]
    [DisplayName("Compound")]
    public class CompoundObservation : Observation
    {
        public CompoundObservation(TimeSpan systemTime, Dictionary<string, object> children)
            : base(systemTime)
        {
            Compound = children;
        }

        public override string DisplayName
        {
            get { return "Compound"; }
        }

        public Dictionary<string, object> Compound { get; set; }

        [Browsable(false)]
        public IUniqueName Source { get; set; }

        public override ObservationViewModel GetViewModel()
        {
            return new CompoundObservationViewModel(this);
        }

        public override string ToString(string format = "f")
        {
            // Output starts with "Status," and the UTC time to the millisecond, then adds
            // "key,value," for each entry and always ends with a comma; e.g. {"depth": 12} at
            // 10:15:02.250 gives "Status,10:15:02.250,depth,12,". A null Compound makes the loop
            // throw.
            string tmp_str = $"Status,{TimeController.UtcFromSystem(SystemTime).ToString("HH:mm:ss.fff")},";

            foreach (var pair in Compound)
            {
                tmp_str += $"{pair.Key},{pair.Value},";
            }
            return tmp_str;
        }
    }
}
