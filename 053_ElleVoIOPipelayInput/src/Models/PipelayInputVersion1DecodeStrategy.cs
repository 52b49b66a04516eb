/*
 * Decoder for version 1.1 pipelay messages. The constructor creates one child data source per
 * tracked object under this strategy's DataSource, then installs a default config. Decode splits
 * the message, builds a PipelayInputDataSentenceV1_1, sets its latency, remembers it, publishes
 * every reading to the matching child source, and only then announces the new sentence. Decode
 * returns true whenever it finishes; malformed input surfaces as an exception from the sentence
 * constructor, not as false.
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
    public class PipelayInputVersion1DecodeStrategy : PipelayInputDecodeStrategy
    {
        #region Private Members

        private DataSource<StringObservation> EpsgInputDataSource;
        private PipelayPointDataSource TdDataSource;
        private PipelayPointDataSource StructureTransponderDataSource;
        private PipelayRovDataSource Rov1DataSource;
        private PipelayRovDataSource Rov2DataSource;
        private PipelayVesselDataSource VesselDataSource;
        private PipelayPointDataSource LowerTensionerDataSource;
        private PipelayInputDataSentenceV1_1 lastSentenceV11;
        #endregion Private Members

        #region Constructor (s)

        public PipelayInputVersion1DecodeStrategy(IUniqueName parent, string category)
            : base(parent, category, typeof(PipelayInputDataSentenceV1_1))
        {
            // The id built from the parent's Id and the category scopes the names of the child
            // sources created below.
            var id = GuidUtility.Create(parent.Id, category);
            // The EPSG child starts with a null string value until the first message carries a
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

            // A default config is installed here so Config is non-null before the first Decode
            // reads Config.Latency and Config.UseMessageTime.
            UpdateConfig(new PipelayInputConfig());
        }


        #endregion Constructor (s)

        #region methods
        public override bool ThisIsMe(string input)
        {
            return PipelayInputDataSentenceV1_1.ThisIsMe(input);
        }
        public override PipelayInputConfigVersion Version => PipelayInputConfigVersion.Version1_1;

        public override bool Decode(TimeSpan systemTime, byte[] data, string message)
        {
            // Splitting on '*' as well as ',' puts any trailing checksum in its own element
            // instead of fusing it onto the last field.
            var args = message.Split(new char[] { ',', '*' });
            // Latency starts from the configured value and is replaced below only when the message
            // time is to be used instead.
            var newLocal = new PipelayInputDataSentenceV1_1(systemTime, args, data) { Latency = Config.Latency, Data = data };
            if (Config.UseMessageTime)
            {
                newLocal.Latency = NmeaSentence.LatencyFromMessageTime(systemTime, newLocal.MessageUtc.TimeOfDay);
            }
            lastSentenceV11 = newLocal;
            // Publishing comes before NotifyNewDataSentence, so listeners to the new sentence find
            // the child data sources already updated.
            PublishData(newLocal);
            NotifyNewDataSentence(newLocal);
            return true;
        }

        private void PublishData(PipelayInputDataSentenceV1_1 sentence)
        {

            // Touchdown is published only when the status field was exactly 1. Every other object,
            // except EPSG, is published on each message even when its values parsed as Invalid.
            if (sentence.PipeTdStatusFlag)
            {
                // Depths for touchdown, structure and ROVs go through Inverse(), while vessel
                // height and tensioner height are passed unchanged.
                TdDataSource.Publish(sentence.ActualSystemTime, sentence.PipeTdGeographic2D, sentence.PipeTdDepth.Inverse());
            }
            // A blank EPSG field publishes nothing to the EPSG source.
            if (!string.IsNullOrWhiteSpace(sentence.EPSG_Code))
            {
                EpsgInputDataSource.Publish(new StringObservation(sentence.ActualSystemTime, sentence.EPSG_Code));
            }
            StructureTransponderDataSource.Publish(sentence.ActualSystemTime, sentence.StructureGeographic2D, sentence.StructureTransponderDepth.Inverse());
            Rov1DataSource.Publish(sentence.ActualSystemTime, sentence.Rov1Geographic2d, sentence.Rov1Depth.Inverse(), sentence.Rov1Pitch, sentence.Rov1Roll, sentence.Rov1Heading, sentence.Rov1Temperature, sentence.Rov1Altitude);
            Rov2DataSource.Publish(sentence.ActualSystemTime, sentence.Rov2Geographic2d, sentence.Rov2Depth.Inverse(), sentence.Rov2Pitch, sentence.Rov2Roll, sentence.Rov2Heading, sentence.Rov2Temperature, sentence.Rov2Altitude);
            VesselDataSource.Publish(sentence.ActualSystemTime, sentence.VesselGeographic2d, sentence.VesselHeight, sentence.VesselPitch, sentence.VesselRoll, sentence.VesselHeading, sentence.VesselHeave);
            LowerTensionerDataSource.Publish(sentence.ActualSystemTime, sentence.LowerTensionderGeographic2d, sentence.LowerTensionerHeight);
        }

        #endregion methods
    }
}
