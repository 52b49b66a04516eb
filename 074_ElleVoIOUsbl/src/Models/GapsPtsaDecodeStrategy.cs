/*
 * Decodes PTSA sentences and uses a flag set of selected message kinds (SAG, SAY, SAX) to decide
 * how each one is handled. A decoded sentence whose kind is selected goes through ProcessUsblData.
 * Any other PTSA sentence is only published on DataSource. The same flags decide whether the USBL
 * and raw USBL child data sources exist, and they drive UsesOffsets and UsesProjectedCrs. The
 * selection is saved to and loaded from XML alongside the base configuration.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ElleVo.Acoustics;
using ElleVo.Acoustics.IO.Usbl;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.IO.Usbl.DataSentences;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Usbl.Models
{
    public class GapsPtsaDecodeStrategy : UsblDecodeStrategy, IUsblDeviceOffsets
    {
        /// <summary>
        /// Bit flags, so several kinds can be selected at once; for example SAG|SAX has the value
        /// 5.
        /// </summary>
        [Flags]
        public enum PtsaMessageTypes : ushort
        {
            None = 0,
            SAG = 1 << 0,
            SAY = 1 << 1,
            SAX = 1 << 2
        }


        private PtsaMessageTypes ptsaMessages;

        public GapsPtsaDecodeStrategy(IUniqueName parent, IBeaconService beaconService) : base(parent, "PTSA", typeof(GapsPtsaDataSentence),
            beaconService)
        {
            // The field already starts as None, so this assignment returns early in the setter;
            // the explicit nulls below set the starting state instead.
            PtsaMessages = PtsaMessageTypes.None;
            UsblDataSource = null;
            RawUsblDataSource = null;
            MessageTimeDataOption = MessageTimeDataOptions.UseConfiguredLatency;
        }

        public override XElement ToXElement(XName name)
        {
            var xElement = base.ToXElement(name);
            xElement.Add(new XElement("PtsaMessages", PtsaMessages));
            return xElement;
        }

        public override void FromXElement(XElement xElement)
        {
            try
            {
                base.FromXElement(xElement);
                // Only read after the base load succeeds; going through the setter also adds or
                // removes the child data sources.
                PtsaMessages = xElement.GetElementValue<PtsaMessageTypes>("PtsaMessages");
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("Failed to load USBL device configuration: {0}", e.Message));
            }
        }

        public PtsaMessageTypes PtsaMessages
        {
            get => ptsaMessages;
            set
            {
                if (value == ptsaMessages) return;
                ptsaMessages = value;
                // SAG takes priority: with SAG|SAX (5), IsSag is true, so both child sources are
                // removed and disposed even though SAX is set. Only a selection of SAY and/or SAX
                // without SAG keeps them.
                if (IsSag || IsNone)
                {
                    if (UsblDataSource != null)
                    {
                        DataSource.RemoveChild(UsblDataSource);
                        UsblDataSource.Dispose();
                        UsblDataSource = null;
                    }

                    if (RawUsblDataSource != null)
                    {
                        DataSource.RemoveChild(RawUsblDataSource);
                        RawUsblDataSource.Dispose();
                        RawUsblDataSource = null;
                    }
                }
                else
                {
                    // Null checks keep an existing source, so toggling between SAX and SAY does
                    // not create a duplicate child.
                    if (UsblDataSource == null)
                    {
                        UsblDataSource = UsblDataSource.Create(Id, "USBL");
                        DataSource.AddChild(UsblDataSource);
                    }

                    if (RawUsblDataSource == null)
                    {
                        RawUsblDataSource = UsblDataSource.Create(Id, "USBL-RAW", true);
                        DataSource.AddChild(RawUsblDataSource);
                    }
                }
            }
        }

        public override bool UsesOffsets => IsSax;

        public override bool UsesProjectedCrs => IsSag;

        public bool IsNone => ptsaMessages == PtsaMessageTypes.None;
        public bool IsSag => ptsaMessages.HasFlag(PtsaMessageTypes.SAG);
        public bool IsSax => ptsaMessages.HasFlag(PtsaMessageTypes.SAX);
        public bool IsSay => ptsaMessages.HasFlag(PtsaMessageTypes.SAY);


        public void SetSag(bool value)
        {
            if (value)
                PtsaMessages = PtsaMessages | PtsaMessageTypes.SAG;
            else
                PtsaMessages = PtsaMessages & ~PtsaMessageTypes.SAG;
        }

        public void SetSay(bool value)
        {
            if (value)
                PtsaMessages = PtsaMessages | PtsaMessageTypes.SAY;
            else
                PtsaMessages = PtsaMessages & ~PtsaMessageTypes.SAY;
        }

        public void SetSax(bool value)
        {
            if (value)
                PtsaMessages = PtsaMessages | PtsaMessageTypes.SAX;
            else
                PtsaMessages = PtsaMessages & ~PtsaMessageTypes.SAX;
        }

        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            // Any sentence not starting with "$PTSA" returns false, leaving it unclaimed by this
            // strategy.
            if (split[0].StartsWith("$PTSA"))
            {
                GapsPtsaDataSentence gapsPtsaDataSentence;

                // The sentence is first built with the current ConfiguredLatency; the block below
                // may overwrite it.
                gapsPtsaDataSentence = GapsPtsaDataSentence.Create(systemTime, split, data, ConfiguredLatency);

                // The latency derived from the message time is also stored back into
                // ConfiguredLatency, so it persists for later sentences.
                if (UseMessageTimeData)
                {
                    // calculate the latency from the message time
                    ConfiguredLatency =
                        NmeaSentence.LatencyFromMessageTime(systemTime, gapsPtsaDataSentence.MessageDateTime);
                    gapsPtsaDataSentence.Latency = ConfiguredLatency;
                }

                // The decoded kind must match a selected flag: a PTSAX sentence while only SAG is
                // selected is published raw rather than processed.
                if ((gapsPtsaDataSentence.GapsMessageType == GapsPtsaDataSentence.GapsMessageTypes.Ptsag && IsSag) ||
                    (gapsPtsaDataSentence.GapsMessageType == GapsPtsaDataSentence.GapsMessageTypes.Ptsax && IsSax) ||
                    (gapsPtsaDataSentence.GapsMessageType == GapsPtsaDataSentence.GapsMessageTypes.Ptsay && IsSay))
                    ProcessUsblData(gapsPtsaDataSentence);
                else
                    DataSource.PublishDataSentence(gapsPtsaDataSentence);
                return true;
            }

            return false;
        }

        protected override List<EmbeddedAlarmConfig> GetAlarmConfigs()
        {
            var alarmConfigs = base.GetAlarmConfigs();
            // Adds an Error-level "Invalid CRS" alarm whose condition is true while ProjectedCrs
            // is null.
            alarmConfigs.Add(new EmbeddedAlarmConfig(UniqueName.CreateForNamespace(DataSource.Id, "CRS"),
                () => ProjectedCrs == null,
                new EmbeddedAlarmResult(AlarmLevel.Error, "Invalid CRS"),
                DataSource.Id));
            return alarmConfigs;
        }
    }
}
