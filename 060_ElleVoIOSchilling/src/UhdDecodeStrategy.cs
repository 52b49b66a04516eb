/*
 * UHD-specific decoding. The config adds depth and altitude units, both metres by default, with
 * XML read and write that also accepts older UoM code elements. The strategy parses each line into
 * a SchillingUhdDataSentence using those units. It then publishes heading, pitch-roll, elevation
 * from Depth.Inverse(), and altitude observations, and announces the sentence.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Schilling
{
    public class UhdDecodeStrategyConfig : SchillingDecodeStrategyConfig
    {
        public UhdDecodeStrategyConfig()
        {
            DepthUnit = LengthUnit.Metres;
            AltitudeUnit = LengthUnit.Metres;
        }

        public UhdDecodeStrategyConfig(UhdDecodeStrategyConfig udhOther) : base(udhOther)
        {
            DepthUnit = udhOther.DepthUnit;
            AltitudeUnit = udhOther.AltitudeUnit;
        }

        /// <summary>
        /// If other is not a UhdDecodeStrategyConfig, only Latency is taken and both units keep
        /// their current values.
        /// </summary>
        public override void UpdateFrom(SchillingDecodeStrategyConfig other)
        {
            base.UpdateFrom(other);
            var unhOther = other as UhdDecodeStrategyConfig;
            DepthUnit = unhOther?.DepthUnit ?? DepthUnit;
            AltitudeUnit = unhOther?.AltitudeUnit ?? AltitudeUnit;
        }

        // SchillingUhd
        public LengthUnit DepthUnit { get; set; }
        public LengthUnit AltitudeUnit { get; set; }

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);

            element.Add(new XElement((XName)"DepthUnit", DepthUnit));
            element.Add(new XElement((XName)"AltitudeUnit", AltitudeUnit));

            return element;
        }

        public override void FromXElement(XElement xElement)
        {
            base.FromXElement(xElement);

            // The newer unit elements are read first, and a missing element keeps the current
            // unit.
            this.DepthUnit = xElement.GetElementValue((XName)"DepthUnit", this.DepthUnit);
            
            // Old save files support
            if ((int?)xElement.Element((XName)"DepthUoM") is int depthUom)
            {
                // An older integer UoM code is applied after the new element, so when both are
                // present the old code wins. It is converted through LengthUoMCode.
                this.DepthUnit = LengthUnits.ToLengthUnit((LengthUoMCode)depthUom);
            }

            this.AltitudeUnit = xElement.GetElementValue((XName)"AltitudeUnit", this.AltitudeUnit);

            // Old save files support
            if ((int?)xElement.Element((XName)"AltitudeUoM") is int altitudeUom)
            {
                // Same precedence as depth: an AltitudeUoM code overrides the AltitudeUnit
                // element.
                this.AltitudeUnit = LengthUnits.ToLengthUnit((LengthUoMCode)altitudeUom);
            }
        }
    }

    public class UhdDecodeStrategy : SchillingDecodeStrategy
    {
        public UhdDecodeStrategy(IUniqueName parent) : base (parent, "UHD", typeof(SchillingUhdDataSentence))
        {
            // Replaces the base default so UhdConfig is non-null. Configs passed to UpdateConfig
            // must also be UhdDecodeStrategyConfig, because UhdConfig is an as-cast.
            Config = new UhdDecodeStrategyConfig();
        }

        /// <summary>
        /// This yields null whenever Config holds some other config type.
        /// </summary>
        public UhdDecodeStrategyConfig UhdConfig => Config as UhdDecodeStrategyConfig;

        public override XElement ToXElement(XName name)
        {
            return UhdConfig.ToXElement(name);
        }

        public override void FromXElement(XElement xElement)
        {
            // Parses into a UHD config so the units are read, which the base version would not do.
            var config = new UhdDecodeStrategyConfig();
            config.FromXElement(xElement);

            UpdateConfig(config);
        }

        public override void UpdateConfig(SchillingDecodeStrategyConfig config)
        {
            base.UpdateConfig(config);
        }

        public override bool Decode(TimeSpan systemTime, byte[] data)
        {
            // The sentence constructor throws if there are fewer than six comma-separated terms.
            // Numeric fields that fail to parse become Invalid instead of throwing. Latency is
            // copied onto the sentence, and observations are stamped with its ActualSystemTime.
            var message = new SchillingUhdDataSentence(systemTime, data, UhdConfig.DepthUnit, UhdConfig.AltitudeUnit)
            {
                Latency = Latency,
                Data = data,
            };

            HeadingDataSource.Publish(new HeadingObservation(message.ActualSystemTime, message.Heading));
            PitchRollDataSource.Publish(new PitchRollObservation(message.ActualSystemTime, message.Pitch, message.Roll));
            ElevationDataSource.Publish(new ElevationObservation(message.ActualSystemTime, message.Depth.Inverse()));
            AltitudeDataSource.Publish(new DistanceObservation(message.ActualSystemTime, message.Altitude));

            NotifyNewDataSentence( message);

            // Any line that constructs without throwing counts as decoded. Failures reach the
            // device as exceptions.
            return true;
        }
    }
}
