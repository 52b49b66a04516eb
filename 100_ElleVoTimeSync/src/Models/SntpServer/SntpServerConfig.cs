/*
 * Holds the SNTP settings: bind address and port, mode flags, broadcast target and the broadcast
 * interval exponent. The static lists pair selectable values with display labels. ToXElement and
 * FromXElement save the settings to XML and read them back, and a missing element keeps the
 * current value. The copy constructor and Equals cover the same six settings, so a copy compares
 * equal to its source.
 */
using System.Net;
using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.TimeSync.Models.SntpServer;

class SntpServerConfig : IEquatable<SntpServerConfig>
{
    public static IEnumerable<Tuple<SntpServerMode, string>> ServerModes
    {
        get
        {
            // Labels give the NTP mode number each choice sends: 4 for server replies, 5 for
            // broadcasts.
            yield return Tuple.Create(SntpServerMode.Server, "Server (4)");
            yield return Tuple.Create(SntpServerMode.Broadcast, "Broadcast (5)");
            yield return Tuple.Create(SntpServerMode.Both, "Server/Broadcast");
        }
    }

    /// <summary>
    /// Each pair maps an exponent to the interval 2^exp seconds, for example 5 to 32 s.
    /// </summary>
    public static IEnumerable<Tuple<int, string>> BroadcastPollOptions
    {
        get
        {
            yield return Tuple.Create(2, "4 s");
            yield return Tuple.Create(3, "8 s");
            yield return Tuple.Create(4, "16 s");
            yield return Tuple.Create(5, "32 s");
            yield return Tuple.Create(6, "64 s");
            yield return Tuple.Create(7, "128 s");
            yield return Tuple.Create(8, "256 s");
            yield return Tuple.Create(9, "512 s");
            yield return Tuple.Create(10, "1024 s");
        }
    }

    public IPAddress Address { get; set; } = IPAddress.Any;
    public int Port { get; set; } = 123; // NTP default port
    public SntpServerMode Mode { get; set; } = SntpServerMode.Server;

    public IPAddress BroadcastAddress { get; set; } = IPAddress.Broadcast;
    /// <summary>
    /// Used as a shift count in the broadcaster, so the delay in seconds is 1 &lt;&lt;
    /// BroadcastIntervalExp.
    /// </summary>
    public byte BroadcastIntervalExp { get; set; } = 6; // 64s = 2^6 for broadcast polling interval

    public SntpServerConfig()
    {
    }

    /// <summary>
    /// IPAddress values are reference types, so the copy shares the same address objects as the
    /// source.
    /// </summary>
    public SntpServerConfig(SntpServerConfig other)
    {
        IsEnabled = other.IsEnabled;
        Mode = other.Mode;
        Address = other.Address;
        Port = other.Port;

        BroadcastAddress = other.BroadcastAddress;
        BroadcastIntervalExp = other.BroadcastIntervalExp;
    }

    public bool IsEnabled { get; set; }

    /// <summary>
    /// HasFlag tests the bit, so Both (3) makes both IsBroadcast and IsServer true and None makes
    /// both false.
    /// </summary>
    public bool IsBroadcast => Mode.HasFlag(SntpServerMode.Broadcast);
    
    public bool IsServer => Mode.HasFlag(SntpServerMode.Server);

    public XElement ToXElement(XName name)
    {
        return new XElement(name,
                    new XElement("IsEnabled", IsEnabled),
                    new XElement("Mode", Mode),
                    Address.ToXElement("Address"),
                    new XElement("Port", Port),
                    new XElement("BroadcastAddress", BroadcastAddress),
                    new XElement("BroadcastIntervalExp", BroadcastIntervalExp)
                    );
    }

    /// <summary>
    /// A null element changes nothing, and each absent child element leaves its property as it is,
    /// because explicit XElement casts return null for a null element.
    /// </summary>
    public void FromXElement(XElement element)
    {
        if (element == null) return;

        IsEnabled = (bool?)element.Element("IsEnabled") ?? IsEnabled;
        Mode = element.GetElementValue("Mode", Mode);
        Address = element.Element("Address").ToIpAddress(Address);
        Port = (int?)element.Element("Port") ?? Port;

        BroadcastAddress = element.Element("BroadcastAddress").ToIpAddress(BroadcastAddress);
        // The unchecked byte cast keeps only the low eight bits, so a stored 300 becomes 44.
        BroadcastIntervalExp = (byte)((int?)element.Element("BroadcastIntervalExp") ?? BroadcastIntervalExp);
    }

    public bool Equals(SntpServerConfig other)
    {
        // The static Equals calls on the addresses also treat two null addresses as equal.
        if (other == null) return false;
        if (ReferenceEquals(this, other)) return true;

        return IsEnabled == other.IsEnabled &&
               Mode == other.Mode &&
               Equals(Address, other.Address) &&
               Port == other.Port &&
               Equals(BroadcastAddress, other.BroadcastAddress) &&
               BroadcastIntervalExp == other.BroadcastIntervalExp;
    }
}
