/*
 * Declares the Ranger2 contract. Enums give the setting values; a service initializes, cleans up
 * and processes incoming JSON message strings; a named system persists itself to XML and exposes
 * its protocol implementation. That implementation reads and writes system, environmental,
 * time-sync and output settings. It adds, removes and configures beacons by uid string, and raises
 * events for received positions, alarms, events and device status. Every protocol call is
 * asynchronous and takes an optional CancellationToken that defaults to none.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using System.Xml.Linq;
using ElleVo.Acoustics.Interfaces;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;
using ElleVo.Common.Coordinates;
using ElleVo.Acoustics.IO.Ranger2;
using System.Threading;
using ElleVo.Common.Events;
using ElleVo.Common.Time;

namespace ElleVo.Acoustics.IO.Ranger2
{
    /// <summary>
    /// Which kind of platform a position belongs to: the ship, a mobile target or an array.
    /// </summary>
    public enum PositionCategory
    {
        Ship,
        Mobile,
        Array,
    }


    /// <summary>
    /// Manual is the only method defined, with value 0.
    /// </summary>
    public enum SoundSpeedMethod
    {
        Manual = 0,
    }

    public enum AcousticTracking
    {
        Inactive = 0,
        Active = 1,
    }

    public enum DeviceType
    {
        PitchRoll = 0,
        Heading = 1,
        GNSS = 2,
        Transceiver = 3,
        Beacon = 4,
        Deployment = 5,
        NSH = 6,
    }

    public enum TrackingState
    {
        NotTracked = 0,
        Tracked = 1,
    }

    /// <summary>
    /// Auto takes 0, so each numbered gain sits one above its position in the list: _0 is 1, _30 is
    /// 4 and _70 is 8. The integer value is therefore not the gain figure in the name.
    /// </summary>
    public enum TransceiverGain
    {
        Auto = 0, // use as default for operation and as max depth
        _0 = 1,
        _10 = 2,
        _20 = 3,
        _30 = 4,
        _40 = 5,
        _50 = 6,
        _60 = 7,
        _70 = 8,
    }

    /// <summary>
    /// Integer values rise with the names, from UltraLow at 0 to Maximum at 4.
    /// </summary>
    public enum TransceiverPower
    {
        UltraLow = 0, 
        Low = 1,  
        Medium = 2,
        High = 3, // use as max depth
        Maximum = 4
    }

    public enum TxRxMode
    {
        Disabled = 0,
        TxRx = 1,
    }

    public enum DeviceState
    {
        NonOperational = 0,
        Operational = 1,
    }

    /// <summary>
    /// Messages arrive as JSON text. Init and Cleanup bracket the service's lifetime.
    /// </summary>
    public interface IRanger2Service
    {
        void Init();
        void Cleanup();
        void ProcessMessage(string jsonString);
    }

    /// <summary>
    /// ToXElement takes the element name from the caller, and FromXElement reads back that element.
    /// Changed reports edits to the system.
    /// </summary>
    public interface IRanger2System : IUniqueName
    {
        XElement ToXElement(XName name);
        void FromXElement(XElement element);

        string DisplayName { get; }
        DataSource DataSource { get; }
        IRanger2ProtocolImpl Ranger2ProtocolImpl { get; }

        event EventHandler Changed;

        void Init();
        void Cleanup();
    }

    public interface IRanger2SystemProvider : IUniqueName
    {
        IRanger2System Ranger2System { get; }
    }


    public interface IRanger2ProtocolImpl
    {
        Task<SystemInfo> GetSystemAsync(CancellationToken ct = default);
        Task ActivateRemoteControl(bool isEnabled, CancellationToken ct = default);

        Task<Job> GetJobAsync(CancellationToken ct = default);

        Task<Environmental> GetEnvironmentalAsync(CancellationToken ct = default);

        Task<double> GetMaxOperatingRangeAsync(CancellationToken ct = default);
        Task SetMaxOperatingRangeAsync(int value, CancellationToken ct = default);

        Task<double> GetSurfaceSoundSpeedAsync(CancellationToken ct = default);
        Task SetSurfaceSoundSpeedAsync(double value, CancellationToken ct = default);

        Task<double> GetMeanSoundSpeedAsync(CancellationToken ct = default);
        Task SetMeanSoundSpeedAsync(double value, CancellationToken ct = default);

        Task<TimeSync> GetTimeSyncAsync(CancellationToken ct = default);
        /// <summary>
        /// Sets the sync window and offset, and switches syncing on or off, in one call.
        /// </summary>
        Task SetTimeSyncAsync(TimeSpan window, TimeSpan offset, bool isEnabled, CancellationToken ct = default);

        /// <summary>
        /// The five flags name the same five output categories as the five events at the end of
        /// this interface. The interval is passed as a TimeSpan.
        /// </summary>
        Task SetAsyncOutputAsync(bool isGeographicPositionsEnabled, bool isGridPositionsEnabled, bool isDeviceStatusEnabled,
            bool isAlarmOutputEnabled, bool isEventOutputEnabled, TimeSpan asyncOutputInterval, CancellationToken ct = default);

        Task SetBeaconTransceiverPowerAsync(string uid, TransceiverPower value, CancellationToken ct = default);
        Task SetBeaconTransceiverGainAsync(string uid, TransceiverGain value, CancellationToken ct = default);
        
        Task SetBeaconInterrogateChannelAsync(string uid, string interrogate, CancellationToken ct = default);

        Task SetBeaconControlManualDepthAsync(string uid, bool isEnabled, double depth, CancellationToken ct = default);
        Task SetBeaconTelemetryTrackingAsync(string uid, bool isEnabled, CancellationToken ct = default);
        Task SetBeaconSmsSpareDigitsAsync(string uid, string smsSpareDigits, CancellationToken ct = default);
        Task SetBeaconUpdateIntervalAsync(string uid, TimeSpan interval, CancellationToken ct = default);

        Task SetBeaconTrackingStateAsync(string uid, TrackingState state, CancellationToken ct = default);

        /// <summary>
        /// Each setting is nullable, unlike the single-value setters above.
        /// </summary>
        Task SetBeaconProperties(string uid, TimeSpan? updateRate, TrackingState? state, TransceiverPower? transceiverPower, TransceiverGain? transceiverGain, CancellationToken ct = default);

        /// <summary>
        /// Takes both the updated beacon and the current beacon.
        /// </summary>
        Task SetBeaconProperties(Beacon updated, Beacon current, CancellationToken ct = default);

        Task<List<Beacon>> GetBeaconsAsync(CancellationToken ct = default);
        Task<List<Transceiver>> GetTranceiversAsync(CancellationToken ct = default);

        /// <summary>
        /// Builds a beacon from a USBL sensor with a query interval and an initial tracking state,
        /// and returns a Beacon.
        /// </summary>
        Task<Beacon> AddBeaconAsync(IUsblSensor usblSensor, TimeSpan queryInterval, TrackingState state, CancellationToken ct = default);
        Task<Beacon> RemoveBeaconAsync(string uid, CancellationToken ct = default);

        /// <summary>
        /// The removal calls return Beacon results: one for a single uid, and a list for several
        /// uids or for all beacons.
        /// </summary>
        Task<List<Beacon>> RemoveBeaconsAsync(IEnumerable<string> uids, CancellationToken ct = default);

        Task<List<Beacon>> RemoveAllBeaconsAsync(CancellationToken ct = default);

        /// <summary>
        /// Addresses the transceiver by uid, and TxRxMode either disables it or sets TxRx.
        /// </summary>
        Task SetTransceiverSerialCommunicationsStateAsync(string uid, TxRxMode mode, CancellationToken ct = default);

        Task SetAcousticTrackingAsync(AcousticTracking value, CancellationToken ct = default);

        event EventHandler<GeographicPositionsEventArgs> GeographicPositionsReceived;
        event EventHandler<GridPositionsEventArgs> GridPositionsReceived;
        event EventHandler<AlarmsEventArgs> AlarmsReceived;
        event EventHandler<EventsEventArgs> EventsReceived;
        event EventHandler<DeviceStatusEventArgs> DeviceStatusReceived;
    }
}
