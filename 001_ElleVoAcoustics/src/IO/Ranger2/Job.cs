/*
 * Models a job as scalar settings, one Environmental block and a mixed list of job objects.
 * FromXElement fills it from XML, and the Add/Remove methods edit it. The Transceivers and Beacons
 * views filter the single Objects list by runtime type, so every add or remove works on that one
 * list and shows up on the next enumeration of a view.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.Acoustics.IO.Ranger2
{
    public class Job
    {
        public static Job Create(XElement element)
        {
            Job job = new Job();
            job.FromXElement(element);
            return job;
        }

        /// <summary>
        /// Environmental and Objects are get-only and created here, so they are never null and the
        /// same instances last for the whole Job. FromXElement fills them in place.
        /// </summary>
        public Job()
        {
            Environmental = new Environmental();
            Objects = new List<JobObject>();
        }

        public string Name { get; set; }

        public string Description { get; set; }

        public string State { get; set; }

        public AcousticTracking AcousticTracking { get; set; }

        public bool RemoteControlEnabled { get; set; }

        public bool IsTimeSynchronized { get; set; }

        public double TimeSyncWindowSeconds { get; set; }

        public double TimeSyncOffsetSeconds { get; set; }

        public bool AsyncGeographicPositionOutputEnabled { get; set; }

        public bool AsyncGridPositionOutputEnabled { get; set; }

        public bool AsyncDeviceStatusOutputEnabled { get; set; }

        public bool AsyncAlarmOutputEnabled { get; set; }

        public bool AsyncEventOutputEnabled { get; set; }

        public double AsyncOutputInterval { get; set; }

        public Environmental Environmental { get; }

        public List<JobObject> Objects { get; }

        /// <summary>
        /// These are lazy OfType filters, evaluated again on each enumeration; they match the
        /// runtime type or any derived type.
        /// </summary>
        public IEnumerable<Transceiver> Transceivers => Objects.OfType<Transceiver>();
        public IEnumerable<Beacon> Beacons => Objects.OfType<Beacon>();

        /// <summary>
        /// Removes any beacon with the same UID and then appends the new one at the end, so its
        /// position in Objects can change. A null beacon is ignored, and a null UID matches beacons
        /// whose UID is also null.
        /// </summary>
        public void AddBeacon(Beacon beacon)
        {
            if (beacon == null)
                return;
            RemoveBeacon(beacon);
            Objects.Add(beacon);
        }

        public void RemoveBeacon(Beacon beacon)
        {
            if (beacon == null)
                return;
            Beacon existing = Beacons.FirstOrDefault(i => i.UID == beacon.UID);
            if (existing != null)
                Objects.Remove(existing);
        }

        public void RemoveAllBeacons()
        {
            // ToList takes a snapshot, because removing from Objects while enumerating the lazy
            // Beacons view would throw InvalidOperationException.
            foreach (Beacon beacon in Beacons.ToList())
            {
                RemoveBeacon(beacon);
            }
        }

        /// <summary>
        /// Uses the same replace-by-UID rule as AddBeacon, but searches transceivers only, so an
        /// object of another kind with that UID is kept.
        /// </summary>
        public void AddTransceiver(Transceiver beacon)
        {
            if (beacon == null)
                return;
            RemoveTransceiver(beacon);
            Objects.Add(beacon);
        }

        public void RemoveTransceiver(Transceiver beacon)
        {
            if (beacon == null)
                return;
            Transceiver existing = Transceivers.FirstOrDefault(i => i.UID == beacon.UID);
            if (existing != null)
                Objects.Remove(existing);
        }

        /// <summary>
        /// A null element changes nothing. Absent attributes keep their current values. Unparseable
        /// ones throw and stop the load partway, and an unknown AcousticTracking string throws
        /// ArgumentOutOfRangeException from ToAcousticTracking.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            Name = (string) element.Attribute("Name") ?? Name;
            Description = (string) element.Attribute("Description") ?? Description;
            State = (string) element.Attribute("State") ?? State;
            // The is-string test is false when the attribute is missing, which keeps the current
            // value instead of passing null to the parser.
            AcousticTracking = (string) element.Attribute("AcousticTracking") is string acousticTracking
                ? acousticTracking.ToAcousticTracking()
                : AcousticTracking;
            RemoteControlEnabled = (bool?) element.Attribute("RemoteControlEnabled") ?? RemoteControlEnabled;
            IsTimeSynchronized = (bool?) element.Attribute("IsTimeSynchronized") ?? IsTimeSynchronized;
            TimeSyncWindowSeconds = (double?) element.Attribute("TimeSyncWindowSeconds") ?? TimeSyncWindowSeconds;
            TimeSyncOffsetSeconds = (double?) element.Attribute("TimeSyncOffsetSeconds") ?? TimeSyncOffsetSeconds;
            AsyncGeographicPositionOutputEnabled = (bool?) element.Attribute("AsyncGeographicPositionOutputEnabled") ??
                                                   AsyncGeographicPositionOutputEnabled;
            AsyncGridPositionOutputEnabled =
                (bool?) element.Attribute("AsyncGridPositionOutputEnabled") ?? AsyncGridPositionOutputEnabled;
            AsyncDeviceStatusOutputEnabled =
                (bool?) element.Attribute("AsyncDeviceStatusOutputEnabled") ?? AsyncDeviceStatusOutputEnabled;
            AsyncAlarmOutputEnabled = (bool?) element.Attribute("AsyncAlarmOutputEnabled") ?? AsyncAlarmOutputEnabled;
            AsyncEventOutputEnabled = (bool?) element.Attribute("AsyncEventOutputEnabled") ?? AsyncEventOutputEnabled;
            AsyncOutputInterval = (double?) element.Attribute("AsyncOutputInterval") ?? AsyncOutputInterval;

            // Element returns null when there is no Environmental child, and
            // Environmental.FromXElement then leaves its values unchanged.
            Environmental.FromXElement(element.Element(RCXML.Environmental));
            XElement objects = element.Element(RCXML.Objects);
            if (objects != null)
            {
                // Objects are appended without clearing the list or checking UIDs. Each entry is
                // parsed in its own try, so a malformed or unknown-type entry is written to the
                // trace listeners and skipped while the rest still load. Types for which
                // JobObject.Create returns null are dropped silently.
                foreach (XElement i in objects.Elements(RCXML.Object))
                {
                    try
                    {
                        JobObject job = JobObject.Create(i);
                        if (job != null)
                            Objects.Add(job);
                    }
                    catch (System.Exception ex)
                    {
                        Trace.WriteLine(ex);
                    }
                }
            }
        }
    }
}
