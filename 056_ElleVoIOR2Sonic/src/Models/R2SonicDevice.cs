/*
 * Receives R2Sonic multibeam data as UDP datagrams and publishes it as multibeam observations. The
 * constructor sets up the bathymetry stream on port 4000 as the main IoStrategy, plus a device
 * status stream. The Config flags decide which further streams ApplyConfig adds, at fixed offsets
 * from the main port. Load runs ApplyConfig before the base load, and UpdateConfig cycles Unload
 * and Load so the set of streams matches the new flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Gms.Core.Protocols.R2Sonic;
using ElleVo.IO.R2Sonic.Properties;
using ElleVo.IO.R2Sonic.ViewModels;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;
using Microsoft.Extensions.Logging;
using ElleVo.NavViewCore.Observations;


namespace ElleVo.IO.R2Sonic.Models
{
    /// <summary>
    /// Stream kinds used to choose a UDP port offset in GetUdpPort; the numeric values are not the
    /// offsets.
    /// </summary>
    internal enum R2SonicDataStream
    {
        Bathymetry = 0,
        TruePix = 1,
        DeviceStatus = 2,
        AcousticImage = 3,
        WaterColumn = 4,
        Snippets = 5,
    }

    internal class R2SonicDevice : Device
    {
        private readonly ILogger<R2SonicDevice> logger;
        private DataSource<MultibeamObservation> bathymetryDataSource;
        private DataSource<MultibeamObservation> waterColumnDataSource;
        /// <summary>
        /// Each optional stream strategy is null while its flag is off, and IoStrategies skips the
        /// null ones.
        /// </summary>
        private IoStrategy truePixIoStrategy;
        private IoStrategy deviceStatusIoStrategy;
        private IoStrategy acousticImageIoStrategy;
        private IoStrategy waterColumnIoStrategy;
        private IoStrategy snippetsIoStrategy;

        public R2SonicDevice(Guid id, ILogger<R2SonicDevice> logger)
            : base(id)
        {
            this.logger = logger;
            Name = "R2 Sonic";
            Config = new Config();
            // Decode status expects an update each second.
            DecodeStatus.ExpectedUpdateInterval = TimeSpan.FromSeconds(1);
            var port = 4000;
            // The main strategy's channel port becomes the base port that ApplyConfig reads back
            // to place the optional streams.
            IoStrategy = CreateIoStrategy("Bathymetry", port);
            deviceStatusIoStrategy = CreateIoStrategy("Device Status", GetUdpPort(port, R2SonicDataStream.DeviceStatus));
            bathymetryDataSource = DataSource.AddChild<MultibeamObservation>("Bathymetry", "R2S");
            waterColumnDataSource = DataSource.AddChild<MultibeamObservation>("WaterColumn", "Water Column");
        }

        public Config Config { get; private set; }

        /// <summary>
        /// Builds a strategy whose id is derived from the device Id and the stream name. Its
        /// display name is computed on demand, so it follows later changes to Name, and its channel
        /// listens on every local interface at the given port.
        /// </summary>
        private IoStrategy CreateIoStrategy(string name, int port)
        {
            return new IoStrategy(
                GuidUtility.Create(Id, name), 
                () => Name + "-"
                           + name,
                () => new UdpIOChannel(new IPEndPoint(IPAddress.Any, port)),
                channel => new UdpDataTransport(channel.StreamResource),
                RawFileFormat.MBES
                );
        }

        /// <summary>
        /// Maps a stream to its port as an offset from the base. For example, base 4000 gives
        /// TruePix 4001, device status 4002, acoustic image 4003, water column 4005 and snippets
        /// 4006; a value outside the enum throws ArgumentOutOfRangeException.
        /// </summary>
        private static int GetUdpPort(int basePort, R2SonicDataStream dataStream)
        {
            switch (dataStream)
            {
                case R2SonicDataStream.Bathymetry: return basePort;
                case R2SonicDataStream.TruePix: return basePort + 1;
                case R2SonicDataStream.DeviceStatus: return basePort + 2;
                case R2SonicDataStream.AcousticImage: return basePort + 3;
                case R2SonicDataStream.WaterColumn: return basePort + 5;
                case R2SonicDataStream.Snippets: return basePort + 6;
                default:
                    throw new ArgumentOutOfRangeException(nameof(dataStream), dataStream, null);
            }
        }

        public override XElement ConfigToXElement(XElement config)
        {
            config.Add(Config.ToXElement("Config"));
            return config;
        }

        /// <summary>
        /// Reads the nested Config element and returns at once on a null element. A parse exception
        /// is caught, so flags read before the failure keep their new values and the rest keep
        /// their old ones.
        /// </summary>
        public override void ConfigFromXElement(XElement element)
        {
            if (element == null) return;
            try
            {
                Config.FromXElement(element.Element("Config"));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// ApplyConfig runs first so the optional strategies match Config before the base load
        /// runs.
        /// </summary>
        public override void Load()
        {
            ApplyConfig();
            base.Load();
        }

        /// <summary>
        /// Ignores null and value-equal configs. Otherwise it stores a copy, so later edits to the
        /// caller's object cannot reach the device, then unloads and reloads so ApplyConfig
        /// rebuilds the stream set. The unloaded, loaded and configuration-changed notifications
        /// are raised in that order.
        /// </summary>
        public void UpdateConfig(Config config)
        {
            if (config == null) return;
            if (this.Config.Equals(config)) return;
            this.Config = new Config(config);
            this.Unload();
            OnUnloaded();
            this.Load();
            OnLoaded();
            NotifyConfigurationChanged();
        }

        private void ApplyConfig()
        {
            // Only a UDP main channel provides a base port; with any other channel the optional
            // strategies are left as they are.
            if (!(IoStrategy.IOChannel is UdpIOChannel channel)) return;
            var port = channel.IPEndPoint.Port;
            if (Config.TruePixEnabled)
            {
                // The ??= operator keeps an existing strategy across reloads while its flag stays
                // on; turning the flag off drops it to null.
                truePixIoStrategy ??= CreateIoStrategy("TruePix", GetUdpPort(port, R2SonicDataStream.TruePix));
            }
            else
            {
                truePixIoStrategy = null;
            }
            if (Config.SnippetsEnabled)
            {
                snippetsIoStrategy ??= CreateIoStrategy("Snippets", GetUdpPort(port, R2SonicDataStream.Snippets));
            }
            else
            {
                snippetsIoStrategy = null;
            }
            if (Config.AcousticImageEnabled)
            {
                acousticImageIoStrategy ??= CreateIoStrategy("Acoustic Image", GetUdpPort(port, R2SonicDataStream.AcousticImage));
            }
            else
            {
                acousticImageIoStrategy = null;
            }
            if (Config.WaterColumnEnabled)
            {
                waterColumnIoStrategy ??= CreateIoStrategy("Water Column", GetUdpPort(port, R2SonicDataStream.WaterColumn));
            }
            else
            {
                waterColumnIoStrategy = null;
            }
        }

        public override DeviceViewModel CreateViewModel()
        {
            return new MainViewModel(this);
        }

        /// <summary>
        /// Yields the main strategy first, then each enabled optional one in the order TruePix,
        /// acoustic image, water column, snippets.
        /// </summary>
        public override IEnumerable<IoStrategy> IoStrategies
        {
            get
            {
                yield return IoStrategy;
                if (truePixIoStrategy != null) yield return truePixIoStrategy;
                if (acousticImageIoStrategy != null) yield return acousticImageIoStrategy;
                if (waterColumnIoStrategy != null) yield return waterColumnIoStrategy;
                if (snippetsIoStrategy != null) yield return snippetsIoStrategy;
            }
        }

        public override ResourceDictionary Resources { get; }
        
        /// <summary>
        /// Parses the datagram and publishes it unchanged with its system time. Type III goes to
        /// the water column source, types I, II and IV to VII go to bathymetry, and None is
        /// dropped.
        /// </summary>
        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            try
            {
                var autoPing = false;
                var packet = PacketParser.Create(e.Data);
                switch (packet.PacketType)
                {
                    case PacketType.None:
                        break;
                    case PacketType.I:
                    {
                        autoPing = true;
                        bathymetryDataSource.Publish(new MultibeamObservation(e.SysTime, MultibeamProtocol.RD,
                            e.Data));
                        break;
                    }
                    case PacketType.II:
                    {
                        bathymetryDataSource.Publish(new MultibeamObservation(e.SysTime, MultibeamProtocol.RD,
                            e.Data));
                        break;
                    }
                    case PacketType.III:
                    {
                        waterColumnDataSource.Publish(new MultibeamObservation(e.SysTime, MultibeamProtocol.RD,
                            e.Data));
                        break;
                    }
                    case PacketType.IV:
                    {
                        bathymetryDataSource.Publish(new MultibeamObservation(e.SysTime, MultibeamProtocol.RD,
                            e.Data));
                        break;
                    }
                    case PacketType.V:
                    {
                        bathymetryDataSource.Publish(new MultibeamObservation(e.SysTime, MultibeamProtocol.RD,
                            e.Data));
                        break;
                    }
                    case PacketType.VI:
                    {
                        bathymetryDataSource.Publish(new MultibeamObservation(e.SysTime, MultibeamProtocol.RD,
                            e.Data));
                        break;
                    }
                    case PacketType.VII:
                    {
                        bathymetryDataSource.Publish(new MultibeamObservation(e.SysTime, MultibeamProtocol.RD,
                            e.Data));
                        break;
                    }
                }
                if (autoPing)
                {
                    DecodeStatus.Sentences++;
                    DecodeStatus.LastDecodeSysTime = e.SysTime;
                    DecodeStatus.PetTheDog();
                }
            }
            catch (Exception x)
            {
                // A parse or publish failure is counted and logged instead of propagating to the
                // caller.
                DecodeStatus.Exceptions++;
                logger.LogError(x, "Error processing R2Soonic data");
            }
        }

        /// <summary>
        /// Writes through the main strategy and reports true on success, turning any exception into
        /// false.
        /// </summary>
        private bool SendMessage(byte[] buffer, int offset, int count)
        {
            try
            {
                IoStrategy.WriteData(buffer, offset, count);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
