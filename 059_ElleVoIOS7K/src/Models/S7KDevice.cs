/*
 * Receives S7K multibeam data over UDP, rebuilds and classifies each record, and publishes it as a
 * MultibeamObservation. Bytes pass from UdpIOChannel through UdpDataTransport, which frames them,
 * into HandleReceivedDeviceData. That method feeds PacketCombiner, logs ping gaps, NAKs and
 * configuration records, and updates DecodeStatus. Config is saved and loaded as XML and replaced
 * through UpdateConfig, which reloads the device. The Write methods send raw bytes out through the
 * same IoStrategy and drop any error.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Gms.Core.Protocols.S7K;
using ElleVo.IO.S7K.ViewModels;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations;
using Microsoft.Extensions.Logging;

namespace ElleVo.IO.S7K.Models;

internal class S7KDevice : Device, IOutputInterface
{
    private readonly ILogger<S7KDevice> logger;
    private DataSource<MultibeamObservation> s7kDataSource;
    private PacketCombiner combiner;
    private PingCounterAnalyser pingCounterAnalyser;

    /// <summary>
    /// The dataStream argument has no effect; every stream gets basePort.
    /// </summary>
    static int GetUdpPort(int basePort, S7KDataStream dataStream)
    {
        return basePort;
    }
    
    public S7KDevice(Guid id, ILogger<S7KDevice> logger)
        : base(id)
    {
        this.logger = logger;
        Name = "S7K";
        Config = new Config();
        // Sets the update interval that DecodeStatus expects; each published record calls
        // PetTheDog.
        DecodeStatus.ExpectedUpdateInterval = TimeSpan.FromSeconds(1.0);
        // Fixed listening port, bound on all local addresses by CreateIoStrategy.
        var port = 4000;
        IoStrategy = CreateIoStrategy("S7K", port);
        s7kDataSource = ControllableDataSource<MultibeamObservation>.Create(this, DataSource, "S7K", "S7K", null);
        combiner = new PacketCombiner();
        pingCounterAnalyser = new PingCounterAnalyser("S7K", logger);
    }

    public Config Config { get; private set; }

    /// <summary>
    /// The strategy's id is derived from the device id and the given name. The channel listens on
    /// IPAddress.Any at the port, and UdpDataTransport frames the channel's stream.
    /// </summary>
    private IoStrategy CreateIoStrategy(string name, int port)
    {
        return new IoStrategy(GuidUtility.Create(this.Id, name),
            () => Name + "-" + name,
            () => new UdpIOChannel(new IPEndPoint(IPAddress.Any, port)),
            io => new UdpDataTransport(io.StreamResource),
            RawFileFormat.S7K);
    }

    // DEVICE PERSISTENCE
    public override XElement ConfigToXElement(XElement config)
    {
        // Adds a child named Config, so ConfigFromXElement must be given this same parent element.
        config.Add(Config.ToXElement("Config"));

        return config;
    }

    // DEVICE PERSISTENCE
    public override void ConfigFromXElement(XElement? element)
    {
        if (element is null)
        {
            return;
        }

        // A malformed Config element is ignored, and values read before the failure stay applied.
        try
        {
            Config.FromXElement(element.Element("Config"));
        }
        catch (Exception)
        {
            /* ignored */
        }
    }

    // DATA HANDLING
    public override void Load()
    {
        // Runs ApplyConfig before base.Load on every load, including the reload in UpdateConfig.
        ApplyConfig();
        base.Load();
    }

    // DATA HANDLING
    public void UpdateConfig(Config config)
    {
        if (config is null)
        {
            return;
        }

        // Equals compares both flags, so an unchanged dialog result causes no reload.
        if (Config.Equals(config))
        {
            return;
        }

        // Stores a copy so the caller's object can't change the device later. Unload, load and
        // notify then restart the device with the new settings.
        Config = new Config(config);
        Unload();
        OnUnloaded();
        Load();
        OnLoaded();
        NotifyConfigurationChanged();
    }

    // DATA HANDLING
    private void ApplyConfig()
    {
        // Only a UDP channel is looked at; any other channel type returns at once.
        if (IoStrategy.IOChannel is not UdpIOChannel udp)
        {
            return;
        }

        var port = udp.IPEndPoint.Port;
    }

    // DEVICE CONFIGURATION
    public override DeviceViewModel CreateViewModel()
    {
        var viewModel = new MainViewModel(this);
        return viewModel;
    }

    public override IEnumerable<IoStrategy> IoStrategies
    {
        get
        {
            yield return IoStrategy;
        }
    }
    

    public override ResourceDictionary Resources => null!;

    /// <summary>
    /// Each framed message goes through the combiner, and only a complete record, a non-empty span,
    /// is parsed and published.
    /// </summary>
    protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
    {
        try
        {
            var segment = new ArraySegment<byte>(e.Data);
            var spanMsg = combiner.AddBytesAndGetDataFrame(segment);
            if (spanMsg.Length > 0)
            {
                // Copies into a new array so the published observation does not share the receive
                // buffer or a slice of it.
                var consumable = spanMsg.ToArray();
                var s7k = PacketParser.Create(consumable);

                // Only three record types get extra handling; every parsed record, known or not,
                // is still published below.
                switch(s7k.DataRecordFrame.PacketType)
                {
                    case PacketType.S7KRT_BATHYMETRY_DATA:
                    {
                        var bathymetry = new Bathymetry7027(s7k);
                        pingCounterAnalyser.AddPingCount(bathymetry.ping_number);
                    }
                    break;
                    case PacketType.S7KRT_NAK:
                    {
                        var nak = new R7502Nak(s7k.Payload);
                        logger.LogError("S7K 7502 Nak:{Error}", nak.ErrorCode);
                    }
                    break;
                    case PacketType.S7KRT_CONFIGURATION:
                    {
                        logger.LogDebug("S7K Configuration");
                    }
                    break;
                }
                
                s7kDataSource.Publish(new MultibeamObservation(e.SysTime, MultibeamProtocol.S7K, consumable));

                DecodeStatus.Sentences++;
                DecodeStatus.LastDecodeSysTime = e.SysTime;
                DecodeStatus.PetTheDog();
            }
        }
        catch (Exception ex)
        {
            // A failure in combining, parsing or publishing counts one decode exception, is
            // logged, and drops only that message.
            DecodeStatus.Exceptions++;
            logger.LogError(ex, "Error processing S7K data");
        }
    }

    /// <summary>
    /// Copies the memory into an array because WriteData takes an array, offset and count. A write
    /// error is swallowed and the returned task is already complete.
    /// </summary>
    public Task WriteAsync(ReadOnlyMemory<byte> bufferMem)
    {
        try
        {
            var buffer = bufferMem.ToArray();
            IoStrategy.WriteData(buffer, 0, buffer.Length, false);
        }
        catch
        {
            // ignored
        }

        return Task.CompletedTask;
    }

    public void Write(ReadOnlySpan<byte> buffer)
    {
        try
        {
            var buf = buffer.ToArray();
            IoStrategy.WriteData(buf, 0, buf.Length, false);
        }
        catch
        {
            // ignored
        }
    }

    /// <summary>
    /// Passes the caller's array straight through without copying; errors are swallowed as in the
    /// other writers.
    /// </summary>
    public void Write(byte[] buffer, int offset, int count)
    {
        try
        {
            IoStrategy.WriteData(buffer, offset, count, false);
        }
        catch
        {
            // ignored
        }
    }
}
