/*
 * Decoder for version 1.2 pipelay messages, built the same way as the 1.1 strategy. The
 * constructor creates one child data source per tracked object, with names scoped by an id built
 * from the parent's Id and category, and installs a default config. Decode splits the message on
 * ',' and '*', builds a PipelayInputDataSentenceV1_2, takes latency from the config or from the
 * message time, remembers the sentence, publishes readings, and then announces it. Vessel data
 * differs from 1.1 because it also passes the rate of turn.
 */
using System;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.IO.PipelayInput.DataSentences;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.PipelayInput.Models
{
    public class PipelayInputVersion1_2DecodeStrategy : PipelayInputDecodeStrategy
    {
        #region Private Members

        /// <summary>
        /// Child sources are assigned once in the constructor and never replaced; only the last
        /// sentence changes per message.
        /// </summary>
        private readonly DataSource<StringObservation> EpsgInputDataSource;
        private readonly PipelayPointDataSource TdDataSource;
        private readonly PipelayPointDataSource StructureTransponderDataSource;
        private readonly PipelayRovDataSource Rov1DataSource;
        private readonly PipelayRovDataSource Rov2DataSource;
        private readonly PipelayVesselDataSource VesselDataSource;
        private readonly PipelayPointDataSource LowerTensionerDataSource;
        private PipelayInputDataSentenceV1_2 lastSentenceV12;

        #endregion Private Members

        #region Constructor (s)

        public PipelayInputVersion1_2DecodeStrategy(IUniqueName parent, string category)
            : base(parent, category, typeof(PipelayInputDataSentenceV1_2))
        {
            var id = GuidUtility.Create(parent.Id, category);
            // The EPSG child starts with a null string value until a message carries a non-blank
            // code.
            EpsgInputDataSource = DataSource.AddChild<StringObservation>("EPSG", (string)null);

            TdDataSource = new PipelayPointDataSource(UniqueName.CreateForNamespace(id, "Touchdown"));
            DataSource.AddChild(TdDataSource);
            StructureTransponderDataSource = new PipelayPointDataSource(UniqueName.CreateForNamespace(id, "Structure Transponder"));
            DataSource.AddChild(StructureTransponderDataSource);
            Rov1DataSource = new PipelayRovDataSource(UniqueName.CreateForNamespace(id, "ROV1"));
            DataSource.AddChild(Rov1DataSource);
            Rov2DataSource = new PipelayRovDataSource(UniqueName.CreateForNamespace(id, "ROV2"));
            DataSource.AddChild(Rov2DataSource);
            VesselDataSource = new PipelayVesselDataSource(UniqueName.CreateForNamespace(id, "Vessel", "Vessel CRP"));
            DataSource.AddChild(VesselDataSource);
            LowerTensionerDataSource = new PipelayPointDataSource(UniqueName.CreateForNamespace(id, "Lower Tensioner"));
            DataSource.AddChild(LowerTensionerDataSource);

            // Without this default, the first Decode would read Latency and UseMessageTime from a
            // null Config.
            UpdateConfig(new PipelayInputConfig());
        }


        #endregion Constructor (s)

        #region methods
        public override bool ThisIsMe(string input)
        {
            return PipelayInputDataSentenceV1_2.ThisIsMe(input);
        }

        public override bool Decode(TimeSpan systemTime, byte[] data, string message)
        {
            // The '*' separator keeps any trailing checksum out of the last data field.
            var args = message.Split(new char[] { ',', '*' });
            // The configured latency is the default; the UseMessageTime branch below overrides it
            // with a value derived from the system time and the message's time of day.
            var newLocal = new PipelayInputDataSentenceV1_2(systemTime, args, data) { Latency = Config.Latency, Data = data };
            if (Config.UseMessageTime)
            {
                newLocal.Latency = NmeaSentence.LatencyFromMessageTime(systemTime, newLocal.MessageUtc.TimeOfDay);
            }

            lastSentenceV12 = newLocal;

            // Publishing before NotifyNewDataSentence means anything reacting to the sentence sees
            // the child sources already carrying its values.
            PublishData(newLocal);
            NotifyNewDataSentence(newLocal);

            return true;
        }

        public override PipelayInputConfigVersion Version => PipelayInputConfigVersion.Version1_2;

        private void PublishData(PipelayInputDataSentenceV1_2 sentence)
        {

            // Touchdown is skipped unless the status field was exactly 1, while structure, ROVs,
            // vessel and tensioner are published on every message.
            if (sentence.PipeTdStatusFlag)
            {
                TdDataSource.Publish(sentence.ActualSystemTime, sentence.PipeTdGeographic2D, sentence.PipeTdDepth.Inverse());
            }
            // A blank EPSG field publishes nothing.
            if (!string.IsNullOrWhiteSpace(sentence.EPSG_Code))
            {
                EpsgInputDataSource.Publish(new StringObservation(sentence.ActualSystemTime, sentence.EPSG_Code));
            }
            StructureTransponderDataSource.Publish(sentence.ActualSystemTime, sentence.StructureGeographic2D, sentence.StructureTransponderDepth.Inverse());
            Rov1DataSource.Publish(sentence.ActualSystemTime, sentence.Rov1Geographic2d, sentence.Rov1Depth.Inverse(), sentence.Rov1Pitch, sentence.Rov1Roll, sentence.Rov1Heading, sentence.Rov1Temperature, sentence.Rov1Altitude);
            Rov2DataSource.Publish(sentence.ActualSystemTime, sentence.Rov2Geographic2d, sentence.Rov2Depth.Inverse(), sentence.Rov2Pitch, sentence.Rov2Roll, sentence.Rov2Heading, sentence.Rov2Temperature, sentence.Rov2Altitude);
            // Unlike the 1.1 strategy, the vessel goes through Publish1_2, which also receives the
            // rate of turn both as an angle and in its plain form.
            VesselDataSource.Publish1_2(sentence.ActualSystemTime, sentence.VesselGeographic2d, sentence.VesselHeight, sentence.VesselPitch, sentence.VesselRoll, sentence.VesselHeading, sentence.VesselHeave,sentence.RateOfTurnAsAngle,sentence.RateOfTurn);
            LowerTensionerDataSource.Publish(sentence.ActualSystemTime, sentence.LowerTensionderGeographic2d, sentence.LowerTensionerHeight);

        }

        #endregion methods
    }
}
