/*
 * Orders observation sources by ascending PriorityIndex, so lower indices sort first and equal
 * indices compare as equal.
 */
using System.Collections.Generic;

namespace ElleVo.Calculations.Models
{
   public class ObservationElementPrioritySort<T> : IComparer<IObservationSource<T>> where T :NavViewCore.Observations.Observation
   {
      public int Compare(IObservationSource<T> oc1, IObservationSource<T> oc2)
      {
          return oc1.PriorityIndex.CompareTo(oc2.PriorityIndex);
      }
   }
}
