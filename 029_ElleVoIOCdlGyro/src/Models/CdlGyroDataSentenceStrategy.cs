/*
 * Turns raw bytes from a CDL gyro into published observations, choosing one of three decoders by
 * SentenceType: MiniPos3 binary frames, SR1 comma-separated text, or the other CDL text formats
 * handled by CdlGyroDataSentence. The constructor builds one child data source per observation
 * kind, and each PublishObservations overload routes decoded values into them. Latency, the
 * heading/pitch/roll sigmas, the sentence type and, for MiniTilt, its configuration round-trip
 * through ToXElement and FromXElement. SentenceType is set by FromXElement or from inside this
 * assembly, and Decode reads it on every call.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.IO.CdlGyro.DataSentences;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using System;
using System.Text;
using System.Xml.Linq;

namespace ElleVo.IO.CdlGyro.Models
{
    public class CdlGyroDataSentenceStrategy : DataSentenceStrategy, IDecodeDataSentence, 
                                               IHaveSigmaPitchRoll, IHaveSigmaHeading
    {
        private DataSource<HeadingObservation> headingDataSource;
        private DataSource<PitchRollObservation> pitchRollDataSource;
        private DataSource<PressureObservation> pressureDataSource;
        private DataSource<LinearAccelerationObservation> linearAccelrationDataSource;
        private DataSource<AngularVelocityObservation> angularVelocityDataSource;
        private DataSource<StringObservation> statusDataSource;
        private DataSource<LinearVelocityObservation> linearVelocityDataSource;

        /// <summary>
        /// Starts with zero latency, empty sigmas and no configuration; heading and pitch/roll
        /// sources get explicit unique names with display text, while the other five are named
        /// through AddChild&lt;T&gt;.
        /// </summary>
        public CdlGyroDataSentenceStrategy(IUniqueName parent)
            : base(parent, "CdlGyro", typeof(CdlGyroDataSentence))
        {
            Latency = TimeSpan.Zero;
            SigmaHeading = Angle.Empty;
            SigmaPitch = Angle.Empty;
            SigmaRoll = Angle.Empty;
            CdlGyroConfiguration = null;

            headingDataSource = new DataSource<HeadingObservation>(UniqueName.CreateForNamespace(Id, "Heading", "Heading"));
            DataSource.AddChild(headingDataSource);

            pitchRollDataSource = new DataSource<PitchRollObservation>(UniqueName.CreateForNamespace(Id, "PitchRoll", "Pitch/Roll"));
            DataSource.AddChild(pitchRollDataSource);

            pressureDataSource = DataSource.AddChild<PressureObservation>("Pressure");

            linearAccelrationDataSource = DataSource.AddChild<LinearAccelerationObservation>("LinearAcceleration");

            angularVelocityDataSource = DataSource.AddChild<AngularVelocityObservation>("AngularVelocity");

            statusDataSource = DataSource.AddChild<StringObservation>("Status");

            linearVelocityDataSource = DataSource.AddChild<LinearVelocityObservation>("LinearVelocity");
        }

        /// <summary>
        /// Writes a version-1.0 element with latency, sentence type and the three sigmas; the
        /// configuration child uses the name MiniTiltConfiguration, which FromXElement reads back.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            var element = new XElement(name, new XAttribute("Version", "1.0"));

            element.Add(new XElement("Latency", Latency));
            element.Add(new XElement("SentenceType", SentenceType));
            element.Add(new XElement(SigmaHeading.ToXElement("SigmaHeading")));
            element.Add(new XElement(SigmaPitch.ToXElement("SigmaPitch")));
            element.Add(new XElement(SigmaRoll.ToXElement("SigmaRoll")));

            // If it's a MiniTilt sentence we need to encode it's configuration too
            if (SentenceType == CdlGyroDataSentence.CdlSentenceType.MiniTilt && (CdlGyroConfiguration != null))
            {
                element.Add(CdlGyroConfiguration.ToXElement("MiniTiltConfiguration"));
            }
            return element;
        }

        /// <summary>
        /// A null element returns early and leaves every setting as it was.
        /// </summary>
        public override void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            // A missing Latency keeps the current value, but a missing sigma below becomes zero
            // degrees rather than the Angle.Empty the constructor sets, and a missing SentenceType
            // falls back to CDL1.
            Latency = (TimeSpan?)element.Element("Latency") ?? Latency;
            SigmaHeading = element.Element("SigmaHeading") != null ? new Angle(element.Element("SigmaHeading")) : new Angle(0, AngleUnit.Degrees);
            SigmaPitch = element.Element("SigmaPitch") != null ? new Angle(element.Element("SigmaPitch")) : new Angle(0, AngleUnit.Degrees);
            SigmaRoll = element.Element("SigmaRoll") != null ? new Angle(element.Element("SigmaRoll")) : new Angle(0, AngleUnit.Degrees);
            SentenceType = element.GetElementValue("SentenceType", CdlGyroDataSentence.CdlSentenceType.CDL1);

            // If it's a MiniTilt sentence, bring in its configuration too
            if (SentenceType == CdlGyroDataSentence.CdlSentenceType.MiniTilt)
            {
                // A fresh configuration is built even when the child element is absent; its
                // FromXElement then returns on null, so the constructor defaults stay: no polarity
                // swap, no heading, and decimal points plus hundreds and hundredths digits
                // included.
                CdlGyroConfiguration = new MiniTiltConfiguration();
                CdlGyroConfiguration.FromXElement(element.Element("MiniTiltConfiguration"));
            }
            else
            {
                // Any other type drops a previously loaded configuration, so CdlGyroDataSentence
                // receives null for it.
                CdlGyroConfiguration = null;
            }
        }

        #region IDecodeDataSentence
        public TimeSpan Latency { get; internal set; }
        #endregion

        #region IHaveSigmaHeading, IHaveSigmaPitchRoll
        public Angle SigmaHeading { get; set; }
        public Angle SigmaPitch { get; set; }
        public Angle SigmaRoll { get; set; }
        #endregion

        public CdlGyroConfiguration CdlGyroConfiguration { get; set; }

        public CdlGyroDataSentence.CdlSentenceType SentenceType { get; internal set; }

        /// <summary>
        /// Returns true only when a sentence was decoded and published; any exception from parsing,
        /// such as a too-short buffer or an SR1 line with missing or non-numeric fields, is caught
        /// and reported as false.
        /// </summary>
        public bool Decode(TimeSpan systemTime, byte[] data)
        {
            try
            {
                if (SentenceType == CdlGyroDataSentence.CdlSentenceType.MiniPos3)
                {
                    // MiniPos3 frames are binary and go to the parser as raw bytes with no ASCII
                    // conversion; a buffer shorter than 72 bytes throws and ends in false.
                    var mp3 = new MiniPos3DataSentence(systemTime, data);
                    PublishObservations(mp3);
                    return true;
                }

                if (SentenceType == CdlGyroDataSentence.CdlSentenceType.SR1)
                {
                    var s = Encoding.ASCII.GetString(data, 0, data.Length);
                    var sr1 = new Sr1Sentence(systemTime, s);
                    PublishObservations(sr1);
                    return true;
                }

                // Remaining types are text; the sentence is given the current latency, raw bytes
                // and sigmas so they travel with it.
                var sentence = Encoding.ASCII.GetString(data, 0, data.Length);
                var cdl = new CdlGyroDataSentence(systemTime, sentence, SentenceType, CdlGyroConfiguration)
                {
                    Latency = Latency,
                    Data = data,
                    SigmaHeading = SigmaHeading,
                    SigmaPitch = SigmaPitch,
                    SigmaRoll = SigmaRoll,
                };
                if (cdl.IsValidMessage)
                {
                    // ToObservations runs before PublishObservations reads the sentence's
                    // HeadingObservation and PitchRollObservation.
                    cdl.ToObservations();
                    PublishObservations(cdl);
                    return true;
                }
                // An invalid CDL message is not an exception: nothing is published and false is
                // returned.
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Each value group is published only when the fields it checks are valid; angular velocity
        /// is gated on PitchRate alone and linear velocity on SpeedEast alone. Unlike the SR1 and
        /// CDL paths, the MiniPos3 sentence itself is not sent through
        /// DataSource.PublishDataSentence.
        /// </summary>
        private void PublishObservations(MiniPos3DataSentence mp3)
        {
            if (mp3.Heading.IsValid)
            {
                headingDataSource.Publish(mp3.GetHeadingObservation());
            }

            if ((mp3.Roll.IsValid) && (mp3.Pitch.IsValid))
            {
                pitchRollDataSource.Publish(mp3.GetPitchRollObservation());
            }

            if (mp3.PitchRate.IsValid)
            {
                angularVelocityDataSource.Publish(mp3.GetAngularVelocityObservation());
            }

            if ((mp3.AccX.IsValid) && (mp3.AccY.IsValid) && (mp3.AccZ.IsValid))
            {
                linearAccelrationDataSource.Publish(mp3.GetLinearAccelerationObservation());
            }

            if (mp3.SpeedEast.IsValid)
            {
                linearVelocityDataSource.Publish(mp3.GetLinearVelocityObservation());
            }
        }

        /// <summary>
        /// Publishes the whole sentence first, then heading and pitch/roll through Publish, which
        /// skips either one that is null.
        /// </summary>
        private void PublishObservations(CdlGyroDataSentence cdl)
        {
            if (cdl != null)
            {
                DataSource.PublishDataSentence(cdl);
                Publish(headingDataSource, cdl.HeadingObservation);
                Publish(pitchRollDataSource, cdl.PitchRollObservation);
            }

        }

        /// <summary>
        /// Every observation here is stamped with the sentence's ActualSystemTime; pitch/roll,
        /// angular velocity and acceleration each need all their components valid.
        /// </summary>
        private void PublishObservations(Sr1Sentence sr1)
        {
            if (sr1 != null)
            {
                DataSource.PublishDataSentence(sr1);

                if (sr1.Heading.IsValid)
                {
                    headingDataSource.Publish(new HeadingObservation(sr1.ActualSystemTime, sr1.Heading));
                }

                if (sr1.Pitch.IsValid && sr1.Roll.IsValid)
                {
                    pitchRollDataSource.Publish(new PitchRollObservation(sr1.ActualSystemTime, sr1.Pitch, sr1.Roll));
                }

                if (sr1.Pressure.IsValid)
                {
                    pressureDataSource.Publish(new PressureObservation(sr1.ActualSystemTime, sr1.Pressure));
                }

                if (sr1.AngularVelocityHdg.IsValid && sr1.AngularVelocityPitch.IsValid && sr1.AngularVelocityRoll.IsValid)
                {
                    // Rates go in pitch, roll, heading order, the same order the MiniPos3 angular
                    // velocity observation uses.
                    angularVelocityDataSource.Publish(new AngularVelocityObservation(sr1.ActualSystemTime, ReferenceFrame.Sensor,
                                                      sr1.AngularVelocityPitch, sr1.AngularVelocityRoll, sr1.AngularVelocityHdg));
                }

                if (sr1.AccelerationX.IsValid && sr1.AccelerationY.IsValid && sr1.AccelerationZ.IsValid)
                {
                    linearAccelrationDataSource.Publish(new LinearAccelerationObservation(sr1.ActualSystemTime, ReferenceFrame.Sensor,
                                                        sr1.AccelerationX, sr1.AccelerationY, sr1.AccelerationZ));
                }
                if (sr1.Status != null)
                {
                    statusDataSource.Publish(new StringObservation(sr1.ActualSystemTime, sr1.Status));
                }
            }
        }


        /// <summary>
        /// A null data source or observation is skipped rather than published.
        /// </summary>
        private static void Publish<T>(DataSource<T> dataSource, T obs) where T : Observation
        {
            if (dataSource != null && obs != null)
            {
                dataSource.Publish(obs);
            }
        }
    }
}
