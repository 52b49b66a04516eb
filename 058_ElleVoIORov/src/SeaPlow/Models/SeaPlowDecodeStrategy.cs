/*
 * Decodes ASCII SeaPlow sentences into SeaPlowDataSentence objects and publishes each valid field
 * as an observation on its own child data source. It also watches four external data sources,
 * chosen by IDs in the config, and keeps the latest heading, linear velocity, tension and count it
 * receives. GetOutputMessages turns those into a $WFSP sentence. The config is stored as JSON
 * inside an XElement. Loading it with FromXElement does not rebind the observers, so ApplyConfig
 * has to run afterward; UpdateConfig does both steps itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using Newtonsoft.Json;

namespace ElleVo.IO.Rov.SeaPlow.Models
{
  /// <summary>
  /// Processes data from $WRLCE,$WRPOS,$WRSB,$WRHE,$WRPA,$WRSA sentences
  /// </summary>
  internal class SeaPlowDecodeStrategy : DataSentenceStrategy
  {
    /// <summary>
    /// Input observers; each listens to whatever source ApplyConfig assigns and stores what arrives
    /// in one of the fields below.
    /// </summary>
    private readonly ObservationObserverEx<HeadingObservation> headingObserver;
    private readonly ObservationObserverEx<LinearVelocityObservation> linearVelocityObserver;
    private readonly ObservationObserverEx<ForceObservation> tensionObserver;
    private readonly ObservationObserverEx<DistanceObservation> distanceObservationObserver;

    /// <summary>
    /// Output sources are created once in the constructor and only published to by Decode.
    /// </summary>
    private readonly DataSource<ForceObservation> _portPull;
    private readonly DataSource<ForceObservation> _stbdPull;
    private readonly DataSource<ForceObservation> _asLaidTension;
    private readonly DataSource<DistanceObservation> _depressorHeight;
    private readonly DataSource<DistanceObservation> _trenchDepth;
    private readonly DataSource<PitchRollObservation> _pitchRoll;
    private readonly DataSource<ElevationObservation> _subDepth;
    private readonly DataSource<DistanceObservation> _fwdPortSkidHeight;
    private readonly DataSource<DistanceObservation> _fwdStbdSkidHeight;
    private readonly DataSource<DistanceObservation> _aftPortSkidHeight;
    private readonly DataSource<DistanceObservation> _aftStbdSkidHeight;
    private readonly DataSource<HeadingObservation> _heading;
    private readonly DataSource<DistanceObservation> _altitude;
    private readonly DataSource<SpeedObservation> _speed;
    private readonly DataSource<DistanceObservation> _distanceTravelled;
    private readonly DataSource<ForceObservation> _shipTowTen;
    private readonly DataSource<DistanceObservation> _shipTowOut;
    private readonly DataSource<DistanceObservation> _burialDepth;
    private readonly DataSource<StringObservation> _teleToPlow;
    private readonly DataSource<AngleObservation> _towCableAngle;
    private readonly DataSource<AngleObservation> _plowSteerAngle;
    private readonly DataSource<StringObservation> _plowcomment;

    /// <summary>
    /// Latest observations from the four observers. They stay null until the first one arrives, and
    /// GetOutputMessages then treats them as missing.
    /// </summary>
    private HeadingObservation _rovHeadingOut;
    private LinearVelocityObservation _rovLinearVelocityOut;
    private ForceObservation lceTensionObsOut;
    private DistanceObservation lceCountOut;

    /// <summary>
    /// Initializes a new instance of the <see cref="SeaPlowDecodeStrategy" /> class.
    /// </summary>
    /// <param name="parent">The parent.</param>
    public SeaPlowDecodeStrategy(IUniqueName parent)
      : base(parent, "SeaPlow", typeof(SeaPlowDataSentence))
    {
      // A default config exists from construction, so Decode and ToXElement work before any config
      // has been loaded.
      Config = new SeaPlowConfig();
      //Create datasource stuff in constructor, remains constant here even if port cfg changes and delegates do
      _portPull = DataSource.AddChild<ForceObservation>("PortPull");
      _stbdPull = DataSource.AddChild<ForceObservation>("StbdPull");
      _asLaidTension = DataSource.AddChild<ForceObservation>("AsLaidTension");
      _depressorHeight = DataSource.AddChild<DistanceObservation>("DepressorHeight");
      _trenchDepth = DataSource.AddChild<DistanceObservation>("TrenchDepth");
      _pitchRoll = DataSource.AddChild<PitchRollObservation>("Pitch-Roll");
      _subDepth = DataSource.AddChild<ElevationObservation>("SubDepth");
      _fwdPortSkidHeight = DataSource.AddChild<DistanceObservation>("FwdPortSkidHeight");
      _fwdStbdSkidHeight = DataSource.AddChild<DistanceObservation>("FwdStbdSkidHeight");
      _aftPortSkidHeight = DataSource.AddChild<DistanceObservation>("AftPortSkidHeight");
      _aftStbdSkidHeight = DataSource.AddChild<DistanceObservation>("AftStbdSkidHeight");
      _heading = DataSource.AddChild<HeadingObservation>("Heading");
      _altitude = DataSource.AddChild<DistanceObservation>("Altitude");
      _speed = DataSource.AddChild<SpeedObservation>("Speed");
      _distanceTravelled = DataSource.AddChild<DistanceObservation>("DistanceTravelled");
      _shipTowTen = DataSource.AddChild<ForceObservation>("ShipTowTen");
      _shipTowOut = DataSource.AddChild<DistanceObservation>("ShipTowOut");
      _burialDepth = DataSource.AddChild<DistanceObservation>("BurialDepth");
      _teleToPlow = DataSource.AddChild<StringObservation>("TelemetryToPlow");
      _towCableAngle = DataSource.AddChild<AngleObservation>("TowCableAngle");
      _plowSteerAngle = DataSource.AddChild<AngleObservation>("PlowSteerAngle");
      _plowcomment = DataSource.AddChild<StringObservation>("PlowComment");

      // The observers are created without a source; they only start receiving once ApplyConfig
      // sets their DataSourceId.
      headingObserver = new ObservationObserverEx<HeadingObservation>(OnHeading);
      linearVelocityObserver = new ObservationObserverEx<LinearVelocityObservation>(OnLinearVelocity);
      tensionObserver = new ObservationObserverEx<ForceObservation>(OnTension);
      distanceObservationObserver = new ObservationObserverEx<DistanceObservation>(OnCount);
    }

    /// <inheritdoc />
    public override XElement ToXElement(XName name)
    {
      // The whole config goes in as JSON text, which becomes the element's value, and FromXElement
      // reads it back from there.
      string destrConfig = JsonConvert.SerializeObject(Config);
      return new XElement(name, destrConfig);
    }

    /// <inheritdoc />
    public override void FromXElement(XElement element)
    {
      // A missing element leaves the current config in place.
      if (element == null)
      {
        return;
      }

      string strConfig = element.Value;
      // Only Config is replaced here. The observers keep their old source IDs until ApplyConfig is
      // called.
      Config = JsonConvert.DeserializeObject<SeaPlowConfig>(strConfig);
    }

    public SeaPlowConfig Config { get; private set; }

    public void UpdateConfig(SeaPlowConfig config)
    {
      if (config == null)
      {
        return;
      }

      // Stores a new SeaPlowConfig built from the argument and then rebinds the observers to its
      // source IDs.
      Config = new SeaPlowConfig(config);
      ApplyConfig();
    }

    public void ApplyConfig()
    {
      // Points each observer at the source named in the current config; both ROV and LCE inputs
      // are rebound on every call.
      headingObserver.DataSourceId = Config.RovHeadingDataSourceId;
      linearVelocityObserver.DataSourceId = Config.RovLinearVelocityDataSourceId;

      tensionObserver.DataSourceId = Config.LceTensionDataSourceId;
      distanceObservationObserver.DataSourceId = Config.LceCountDataSourceId;
    }

    /// <inheritdoc />
    public override void Dispose()
    {
      // The observers are disposed before the base strategy.
      headingObserver.Dispose();
      linearVelocityObserver.Dispose();

      tensionObserver.Dispose();
      distanceObservationObserver.Dispose();

      base.Dispose();
    }

    public void Decode(TimeSpan systemTime, byte[] buffer, int offset, int count)
    {
      // Trailing CR and LF are trimmed so the last field does not carry the line ending. Splitting
      // on both ',' and '*' makes any checksum its own final section: "$WRPOS,1.2,3.4*hh\r\n"
      // becomes ["$WRPOS", "1.2", "3.4", "hh"].
      string stringMessage = Encoding.ASCII.GetString(buffer, offset, count);
      stringMessage = stringMessage.TrimEnd(new[] { '\r', '\n' });
      char[] splitCharacters = { ',', '*' };
      string[] stringMessageSections = stringMessage.Split(splitCharacters);

      // Decode into DataSentence object
      var sentence = new SeaPlowDataSentence(systemTime, stringMessageSections, Config)
      {
        Latency = Config.Latency
      };

      // Publish decoded data
      if (sentence.PortPull.IsValid)
      {
        _portPull.Publish(new ForceObservation(sentence.ActualSystemTime, sentence.PortPull));
      }

      if (sentence.StbdPull.IsValid)
      {
        _stbdPull.Publish(new ForceObservation(sentence.ActualSystemTime, sentence.StbdPull));
      }

      if (sentence.AsLaidTension.IsValid)
      {
        _asLaidTension.Publish(new ForceObservation(sentence.ActualSystemTime, sentence.AsLaidTension));
      }

      if (sentence.DepressorHeight.IsValid)
      {
        _depressorHeight.Publish(new DistanceObservation(sentence.ActualSystemTime, sentence.DepressorHeight));
      }

      if (sentence.TrenchDepth.IsValid)
      {
        _trenchDepth.Publish(new DistanceObservation(sentence.ActualSystemTime, sentence.TrenchDepth));
      }

      // Only Pitch gates this publication; Roll is passed along as it is, even when it is not
      // valid.
      if (sentence.Pitch.IsValid)
      {
        _pitchRoll.Publish(new PitchRollObservation(sentence.ActualSystemTime, sentence.Pitch, sentence.Roll));
      }

      if (sentence.SubDepth.IsValid)
      {
        // For SERPENT INVERT subDepth using NMEA definition +depth is below water
        _subDepth.Publish(new ElevationObservation(sentence.ActualSystemTime, sentence.SubDepth.Inverse()));
      }

      if (sentence.FwdPortSkidHeight.IsValid)
      {
        _fwdPortSkidHeight.Publish(new DistanceObservation(sentence.ActualSystemTime, sentence.FwdPortSkidHeight));
      }

      if (sentence.FwdStbdSkidHeight.IsValid)
      {
        _fwdStbdSkidHeight.Publish(new DistanceObservation(sentence.ActualSystemTime, sentence.FwdStbdSkidHeight));
      }

      if (sentence.AftPortSkidHeight.IsValid)
      {
        _aftPortSkidHeight.Publish(new DistanceObservation(sentence.ActualSystemTime, sentence.AftPortSkidHeight));
      }

      if (sentence.AftStbdSkidHeight.IsValid)
      {
        _aftStbdSkidHeight.Publish(new DistanceObservation(sentence.ActualSystemTime, sentence.AftStbdSkidHeight));
      }

      if (sentence.Heading.IsValid)
      {
        _heading.Publish(new HeadingObservation(sentence.ActualSystemTime, sentence.Heading));
      }

      if (sentence.Altitude.IsValid)
      {
        _altitude.Publish(new DistanceObservation(sentence.ActualSystemTime, sentence.Altitude));
      }

      if (sentence.Speed.IsValid)
      {
        _speed.Publish(new SpeedObservation(sentence.ActualSystemTime, sentence.Speed));
      }

      if (sentence.DistanceTravelled.IsValid)
      {
        _distanceTravelled.Publish(new DistanceObservation(sentence.ActualSystemTime, sentence.DistanceTravelled));
      }

      if (sentence.ShipTowTen.IsValid)
      {
        _shipTowTen.Publish(new ForceObservation(sentence.ActualSystemTime, sentence.ShipTowTen));
      }

      if (sentence.ShipTowOut.IsValid)
      {
        _shipTowOut.Publish(new DistanceObservation(sentence.ActualSystemTime, sentence.ShipTowOut));
      }

      if (sentence.BurialDepth.IsValid)
      {
        _burialDepth.Publish(new DistanceObservation(sentence.ActualSystemTime, sentence.BurialDepth));
      }

      // The text fields have no IsValid, so blank or whitespace-only text counts as absent.
      if (!string.IsNullOrWhiteSpace(sentence.TeleToPlow))
      {
        _teleToPlow.Publish(new StringObservation(sentence.ActualSystemTime, sentence.TeleToPlow));
      }

      if (sentence.TowCableAngle.IsValid)
      {
        _towCableAngle.Publish(new AngleObservation(sentence.ActualSystemTime, sentence.TowCableAngle));
      }

      if (sentence.PlowSteerAngle.IsValid)
      {
        _plowSteerAngle.Publish(new AngleObservation(sentence.ActualSystemTime, sentence.PlowSteerAngle));
      }

      if (!string.IsNullOrWhiteSpace(sentence.Plowcomment))
      {
        _plowcomment.Publish(new StringObservation(sentence.ActualSystemTime, sentence.Plowcomment));
      }

      // Listeners to the whole sentence are notified after every per-field observation has been
      // published.
      NotifyNewDataSentence(sentence);
    }

    /// <summary>
    /// Each observer callback only stores the latest observation; it is read later by
    /// GetOutputMessages, from the periodic output, not inside the callback.
    /// </summary>
    private void OnTension(object arg1, ForceObservation observation)
    {
      lceTensionObsOut = observation;
    }

    private void OnCount(object arg1, DistanceObservation observation)
    {
      lceCountOut = observation;
    }

    private void OnLinearVelocity(object arg1, LinearVelocityObservation observation)
    {
      _rovLinearVelocityOut = observation;
    }

    private void OnHeading(object arg1, HeadingObservation observation)
    {
      _rovHeadingOut = observation;
    }

    /// <summary>
    /// Called unqualified from GetOutputMessages, so those calls resolve here. It returns the
    /// getter's result for a non-null observation no older than maxAge, and defaultReturn
    /// otherwise.
    /// </summary>
    public static TU GetObsValue<T, TU>(T obs, TimeSpan maxAge, Func<T, TU> getValueFunc, TU defaultReturn)
      where T : Observation
    {
      if (obs is not null && obs.Age <= maxAge)
      {
        return getValueFunc.Invoke(obs);
      }

      return defaultReturn;
    }

    public IEnumerable<byte[]> GetOutputMessages()
    {
      // Inputs older than 30 seconds are treated the same as inputs never received, so they become
      // Invalid values and empty fields.
      TimeSpan maxAge = TimeSpan.FromSeconds(30);

      Angle heading = GetObsValue(_rovHeadingOut, maxAge, i => i.Heading, Angle.Invalid);
      Speed sog = GetObsValue(_rovLinearVelocityOut, maxAge, i => i.SOG, Speed.Invalid);
      Force tension = GetObsValue(lceTensionObsOut, maxAge, i => i.Force, Force.Invalid);
      Length count = GetObsValue(lceCountOut, maxAge, i => i.Distance, Length.Invalid);

      // Example: with a valid heading of 123.4° and the other three inputs missing, the components
      // are "$WFSP", "123.40000", "", "", "". With CRLF configured, the message is
      // "$WFSP,123.40000,,,\r\n".
      string stringMessage = string.Join(",", GetOutputMessageComponents(heading, sog, tension, count, Config.RovSpeedOutputUnit, Config.LceDataOutputUnit, Config.LceCountOutputUnit));
      stringMessage += Config.LineEndingOption.ToLineEndingString();
      byte[] outputMessage = Encoding.ASCII.GetBytes(stringMessage);

      // Every enumeration yields exactly one message, built from the values current at that
      // moment.
      yield return outputMessage;
    }

    private static IEnumerable<string> GetOutputMessageComponents(Angle heading, Speed speed, Force tension, Length count, SpeedUnit speedUnit, ForceUnit forceUnit, LengthUnit lengthUnit)
    {
      yield return "$WFSP";
      // Invariant culture keeps '.' as the decimal separator whatever the machine's locale. An
      // invalid value gives an empty field, so the later fields keep their positions.
      yield return heading.IsValid ? heading.DecimalDegrees.ToString("F5", CultureInfo.InvariantCulture) : string.Empty;
      // Speed, tension and count are converted into the units set in the config before formatting.
      // Tension uses LceDataOutputUnit and count uses LceCountOutputUnit.
      yield return speed.IsValid ? speed.ToUnitType(speedUnit).Value.ToString("F5", CultureInfo.InvariantCulture) : string.Empty;
      yield return tension.IsValid ? tension.ToUnitType(forceUnit).Value.ToString("F5", CultureInfo.InvariantCulture) : string.Empty;
      yield return count.IsValid ? count.ToUnitType(lengthUnit).Value.ToString("F5", CultureInfo.InvariantCulture) : string.Empty;
    }
  }
}
