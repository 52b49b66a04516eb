/*
 * Sends the creation of an observation source from XML to the type-specific factory chosen by T,
 * passing the body-state provider along. T is compared by exact type, so only the six listed
 * observation types are accepted, and any other type, including subclasses, throws
 * ArgumentOutOfRangeException. The result can be null when the chosen factory returns null, as the
 * elevation factory does for an unrecognized strategy, or when the as cast fails.
 */
using System;
using System.Xml.Linq;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.Models
{
   public static class ObservationSourceFactory<T> where T : Observation
   {
      public static IObservationSource<T> Create(XElement element, IBodyStateObservationProvider bodyStateObservationProvider)
      {
         if (typeof(T) == typeof(Geographic2DObservation))
         {
            return Geographic2DSourceFactory.Create(element, bodyStateObservationProvider) as IObservationSource<T>;
         }

         if (typeof(T) == typeof(VelocityHorizontalObservation))
         {
            return VelocityHorizontalSourceFactory.Create(element, bodyStateObservationProvider) as IObservationSource<T>;
         }

         if (typeof(T) == typeof(ElevationObservation))
         {
            return ElevationSourceFactory.Create(element, bodyStateObservationProvider) as IObservationSource<T>;
         }
         
         if (typeof(T) == typeof(HeadingObservation))
         {
            return HeadingSourceFactory.Create(element, bodyStateObservationProvider) as IObservationSource<T>;
         }

         if (typeof(T) == typeof(PitchRollObservation))
         {
            return PitchRollSourceFactory.Create(element, bodyStateObservationProvider) as IObservationSource<T>;
         }
         if (typeof(T) == typeof(UsblObservation))
         {
            return UsblSourceFactory.Create(element, bodyStateObservationProvider) as IObservationSource<T>;
         }

         throw new ArgumentOutOfRangeException();
      }
   }
}
