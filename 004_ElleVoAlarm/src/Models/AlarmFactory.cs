/*
 * Builds an alarm from a requested type, source and XML element; only RealTimeAlarm is handled,
 * and any other type throws NotImplementedException.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;

namespace ElleVo.Alarm.Models
{
   internal static class AlarmFactory
   {
      public static IAlarm Create(Type typeToCreate, IUniqueName source, XElement element)
      {
         if (typeToCreate == typeof(RealTimeAlarm))
            return RealTimeAlarm.Create(source, element);

         throw new NotImplementedException("Unknown alarm type. Cannot create");
      }
   }
}
