/*
 * Base type for objects in a job. Create reads the Type attribute and hands the element to a
 * type-specific factory, while the base itself keeps only UID and Name.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.Acoustics.IO.Ranger2
{
    public class JobObject
    {
        /// <summary>
        /// Seven recognised types, Ship through World, return null, which Job.FromXElement skips. A
        /// missing or unlisted Type throws ArgumentOutOfRangeException, and a null element throws
        /// NullReferenceException at the attribute lookup.
        /// </summary>
        public static JobObject Create(XElement element)
        {
            var type = (string) element.Attribute("Type");
            switch (type)
            {
                case "Beacon":
                    return Beacon.CreateBeacon(element);
                case "Transceiver":
                    return Transceiver.CreateTransceiver(element);
                case "Ship":
                    return null;
                case "Rig":
                    return null;
                case "Structure":
                    return null;
                case "ROV":
                    return null;
                case "DPRefWayPoint":
                    return null;
                case "WayPoint":
                    return null;
                case "World":
                    return null;
                case "GNSS":
                    return GnssDevice.CreateGnssDevice(element);
                    
                case "Heading":
                    return HeadingDevice.CreateHeadingDevice(element);
                case "PitchRoll":
                    return PitchRollDevice.CreatePitchRollDevice(element);
                default:
                    throw new ArgumentOutOfRangeException("Type", type, null);
            }
        }
        
        protected JobObject()
        {
         
        }

        /// <summary>
        /// Copies only the two base properties, UID and Name.
        /// </summary>
        protected JobObject(JobObject other)
        {
            UID = other.UID;
            Name = other.Name;
        }
        
        
        public string UID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Unlike the settings classes, a missing attribute here sets UID or Name to null instead
        /// of keeping the earlier value.
        /// </summary>
        public virtual void FromXElement(XElement element)
        {
            UID = (string) element.Attribute("UID");
            Name = (string) element.Attribute("Name");
        }
    }
}
