/*
 * Turns one tab-separated ASCII line from the device into a Model803DataSentence and publishes its
 * two speed components. Decode parses the fields and stamps the sentence with the configured
 * latency. It converts both values through CreateSpeeds using the configured data format, then
 * publishes each valid speed on its own child source, plus a velocity when both are valid.
 * Listeners are notified of the sentence last. Config is shared state: loading from XML and
 * UpdateConfig fill or replace it, then call ApplyConfig.
 */
using System;
using System.Text;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.ValeportSV.Model803.Models
{
    internal class Model803DecodeStrategy : DataSentenceStrategy
    {
        private readonly DataSource<SpeedObservation> _speedXDataSource;
        private readonly DataSource<SpeedObservation> _speedYDataSource;
        private readonly DataSource<LinearVelocityObservation> _velocityDataSource;

        /// <summary>
        /// The three child sources are registered here once, under the names SpeedX, SpeedY and
        /// Velocity.
        /// </summary>
        public Model803DecodeStrategy(IUniqueName parent) : base(parent, "Model803", typeof(Model803DataSentence))
        {
            Config = new Model803Config();

            _speedXDataSource = DataSource.AddChild<SpeedObservation>("SpeedX");
            _speedYDataSource = DataSource.AddChild<SpeedObservation>("SpeedY");
            _velocityDataSource = DataSource.AddChild<LinearVelocityObservation>("Velocity");
        }

        public override XElement ToXElement(XName name)
        {
            return Config.ToXElement(name);
        }

        public override void FromXElement(XElement element)
        {
            if (element == null)
            {
                return; // Nothing to init
            }

            Config.FromXElement(element);

            ApplyConfig();
        }

        public Model803Config Config { get; private set; }

        public void UpdateConfig(Model803Config config)
        {
            if (config == null)
            {
                return;
            }

            // An equal config is ignored, so a repeated identical update skips both the
            // replacement and ApplyConfig.
            if (Config.Equals(config))
            {
                return;
            }

            Config = new Model803Config(config);

            ApplyConfig();
        }

        public void ApplyConfig()
        {
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public void Decode(TimeSpan systemTime, byte[] buffer, int offset, int count)
        {
            var responseStr = Encoding.ASCII.GetString(buffer, offset, count);
            // Trailing CR/LF is stripped so the last field parses as a number, e.g.
            // "1500.2\t1499.8\r\n" splits into "1500.2" and "1499.8".
            responseStr = responseStr.TrimEnd(new char[] { '\r', '\n' });
            char[] tabDelimiter = new[] { '\t' };
            var fields = responseStr.Split(tabDelimiter);
            // Throws if the line has fewer than two fields or a field is not numeric, so nothing
            // is published for such a line.
            var ds = new Model803DataSentence(systemTime, fields) { Latency = Config.Latency };

            var (speedx, speedy) = CreateSpeeds(ds, Config);

            if (speedx.IsValid)
            {
                _speedXDataSource.Publish(new SpeedObservation(ds.ActualSystemTime, speedx));
            }

            if (speedy.IsValid)
            {
                _speedYDataSource.Publish(new SpeedObservation(ds.ActualSystemTime, speedy));
            }

            // Velocity needs both components; its third component is passed as zero.
            if (speedx.IsValid && speedy.IsValid)
            {
                _velocityDataSource.Publish(LinearVelocityObservation.FromRHS(BodyCoordinateSystem.Sonar, ds.ActualSystemTime, speedx, speedy, Speed.Zero));
            }

            NotifyNewDataSentence(ds);
        }

        public static Tuple<Speed, Speed> CreateSpeeds(Model803DataSentence ds, Model803Config config)
        {
            var speedx = Speed.FromUnit(ds.SpeedX, config.DataFormat);
            var speedy = Speed.FromUnit(ds.SpeedY, config.DataFormat);

            return new Tuple<Speed, Speed>(speedx, speedy);
        }
    }
}
