/*
 * Lists every source type with the label to show for it, in the order None, Observation, Constant;
 * the iterator builds new tuples on each enumeration.
 */
using System;
using System.Collections.Generic;

namespace ElleVo.NavViewCore.Observations
{ 
    public static class ObservationDataProviderSourceTypeExtensions
    {
        public static IEnumerable<Tuple<ObservationDataProviderSourceType, string>> SourceTypes
        {
            get
            {
                yield return Tuple.Create(ObservationDataProviderSourceType.None, "None");
                yield return Tuple.Create(ObservationDataProviderSourceType.Observation, "Observation");
                yield return Tuple.Create(ObservationDataProviderSourceType.Constant, "Constant");
            }
        }
    }
}
