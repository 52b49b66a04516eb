/*
 * Collects current-profile sentences into batches that share one time and publishes each finished
 * batch as a single ADCP profile section observation. Decode is called once per sentence. It first
 * checks whether the sentence opens a new time, using the IEC tag time when given and otherwise
 * the time inside the time-bearing sentences. If the time is new, it publishes the previous batch
 * before storing the sentence. C1, CV and VL sentences accumulate in lists, while DBT, I1 and QA
 * keep only the latest one. A batch is therefore published only when a later sentence with a
 * different time arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.IO.NortekNmea.DataSentences;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.NortekNmea
{

    public class NortekCurrentProfileStrategy
    {
        /// <summary>
        /// Time of the batch being collected; MinValue means no batch has started, which
        /// PublishCurrentBatch treats as nothing to publish.
        /// </summary>
        private DateTime batchMessageUtc;

        public NortekCurrentProfileStrategy(IUniqueName parent)
        {
            batchMessageUtc = DateTime.MinValue;

            C1Sentences = new List<NmeaC1>();
            CVSentences = new List<NmeaCV>();
            VlSentences = new List<NmeaVL>();

            // The section source is a child of the "Current Profile" source, which is named under
            // the parent's id.
            Source = UniqueName.CreateForNamespace(parent.Id, "Current Profile");
            DataSource = new DataSource(Source);

            ProfileSectionObservation = new DataSource<AdcpProfileSectionObservation>(UniqueName.CreateForNamespace(Source.Id, "Profile Section"));
            DataSource.AddChild(ProfileSectionObservation);
        }


        public IUniqueName Source { get; }
        public DataSource DataSource { get; }
        public DataSource<AdcpProfileSectionObservation> ProfileSectionObservation { get; }
        public List<NmeaC1> C1Sentences { get; }
        public List<NmeaCV> CVSentences { get; }
        public List<NmeaVL> VlSentences { get; }
        public NmeaI1 I1Sentence { get; private set; } = null;
        public NmeaDbt DbtSentence { get; private set; } = null;
        public NmeaS1 S1Sentence { get; private set; } = null;
        public NmeaQA QASentence { get; private set; } = null;

    

        /// <summary>
        /// Only these four sentence kinds carry a time that can mark a batch boundary; other
        /// sentences join whatever batch is open.
        /// </summary>
        private bool HasTime(string header) 
        {
            if (NmeaC1.ThisIsMe(header)) return true;
            if (NmeaCV.ThisIsMe(header))  return true;
            if (NmeaVL.ThisIsMe(header))  return true;
            if (NmeaQA.ThisIsMe(header))  return true;

            return false;
        }

        public void Decode(TimeSpan systemTime, string[] split, byte[] data, DateTime? iecTime)
        {
            var header = split[0];

            // When an IEC time is given, every sentence, with or without its own time, is checked
            // against the batch time.
            if (iecTime.HasValue)
            {
                if (iecTime.Value != batchMessageUtc)
                {
                    // The finished batch gets its own batch time as recording time before
                    // batchMessageUtc moves on to the new value.
                    PublishCurrentBatch(batchMessageUtc);
                    batchMessageUtc = iecTime.Value;
                }
            }
            else if (HasTime(header))
            {
                var messageUtc = QAHelpers.GetMessageUtc(split);

                if (messageUtc != batchMessageUtc)
                {
                    // Without an argument, the section's recording time comes from the C1
                    // sentences' system times instead.
                    PublishCurrentBatch();
                    batchMessageUtc = messageUtc;
                }
            }

            // Storing comes after the boundary check so that the sentence opening a new batch
            // lands in the new batch, not in the one just published.
            if (NmeaC1.ThisIsMe(header)) C1Sentences.Add(new NmeaC1(systemTime, split));
            if (NmeaCV.ThisIsMe(header)) CVSentences.Add(new NmeaCV(systemTime, split));
            if (NmeaVL.ThisIsMe(header)) VlSentences.Add(new NmeaVL(systemTime, split));
            if (NmeaDbt.ThisIsMe(header)) DbtSentence = new NmeaDbt(systemTime, split);
            if (NmeaI1.ThisIsMe(header)) I1Sentence = new NmeaI1(systemTime, split);
            if (NmeaQA.ThisIsMe(header)) QASentence = new NmeaQA(systemTime, split);
        }

        /// <summary>
        /// Maps a 0 to 100 amplitude or correlation onto a byte: the value is clamped, scaled by
        /// 255/100 and truncated, so 50 gives 127, 100 gives 255 and -5 gives 0.
        /// </summary>
        private static byte Scale(double nortekAmp)
        {
            return (byte)(255 * MathHelpers.Clamp(nortekAmp, 0, 100) / 100);
        }

        void PublishCurrentBatch(DateTime? dateTime = null)
        {
            if (batchMessageUtc == DateTime.MinValue)
            {
                return;
            }

            // Every section is reported in Earth coordinates and up-facing; heading, pitch, roll
            // and depth are filled in only when the matching sentence is held.
            var profileSection = new AdcpProfileSection
            {
                DepthCells = new List<DepthCell>(),
                CoordinateSystem = CoordinateSystemType.Earth,
                Orientation = Orientation.UpFacing
            };

            if (S1Sentence != null)
            {
                profileSection.Heading = S1Sentence.Heading.DecimalDegrees;
                profileSection.Pitch = S1Sentence.Pitch.DecimalDegrees;
                profileSection.Roll = S1Sentence.Roll.DecimalDegrees;
            }

            if (DbtSentence != null)
            {
                profileSection.Depth = DbtSentence.Depth.Metres;
            }

            // Only the first cell at each depth offset in metres is kept, and C1 is read first,
            // then CV, then VL, so a C1 cell wins over a CV or VL cell at the same depth.
            var depthcells = new Dictionary<float,DepthCell>(); // Key is depthoffset, 
            foreach (var t in C1Sentences.OrderBy(t => t.CellPosition))
            {
                // A cell is skipped if any one of its three velocity components is invalid.
                if (t.SpeedEast.IsInvalid) continue;
                if (t.SpeedNorth.IsInvalid) continue;
                if (t.SpeedUp.IsInvalid) continue;

                // RecordingTime is overwritten for each accepted C1 cell, so it ends up from the
                // last one in cell-position order; this loop never sets it if no C1 cell is
                // accepted.
                profileSection.RecordingTime = dateTime ?? TimeController.UtcFromSystem(t.ActualSystemTime);
                var depthOffset = (float)t.CellPosition.Metres;
                var dc = new DepthCell
                {
                    DepthOffset = (float)t.CellPosition.Metres,
                    Vel1 = (float)t.SpeedEast.MetresPerSecond,
                    Vel2 = (float)t.SpeedNorth.MetresPerSecond,
                    Vel3 = (float)t.SpeedUp.MetresPerSecond,
                    Vel4 = 0, // Water track speed

                    EI1 = Scale(t.Amplitude1),
                    EI2 = Scale(t.Amplitude2),
                    EI3 = Scale(t.Amplitude3),
                    EI4 = Scale(t.Amplitude4),

                    CM1 = Scale(t.Correlation1),
                    CM2 = Scale(t.Correlation2),
                    CM3 = Scale(t.Correlation3),
                    CM4 = Scale(t.Correlation4)
                };
                if (!depthcells.ContainsKey(depthOffset))
                {
                    depthcells.Add(depthOffset,dc);
                }
            }

            foreach (var t in CVSentences.OrderBy(t => t.CellPosition))
            {
                if (t.SpeedEast.IsInvalid) continue;
                if (t.SpeedNorth.IsInvalid) continue;
                if (t.SpeedUp.IsInvalid) continue;

                var depthOffset = (float)t.CellPosition.Metres;

                var dc = new DepthCell
                {
                    DepthOffset = (float)t.CellPosition.Metres,
                    Vel1 = (float)t.SpeedEast.MetresPerSecond,
                    Vel2 = (float)t.SpeedNorth.MetresPerSecond,
                    Vel3 = (float)t.SpeedUp.MetresPerSecond,
                    Vel4 = 0, // Water track speed

                    EI1 = Scale(t.Amplitude1),
                    EI2 = Scale(t.Amplitude2),
                    EI3 = Scale(t.Amplitude3),
                    EI4 = Scale(t.Amplitude4),

                    CM1 = Scale(t.Correlation1),
                    CM2 = Scale(t.Correlation2),
                    CM3 = Scale(t.Correlation3),
                    CM4 = Scale(t.Correlation4)
                };
                if (!depthcells.ContainsKey(depthOffset))
                {
                    depthcells.Add(depthOffset, dc);
                }
            }

            foreach (var t in VlSentences.OrderBy(t => t.LayerPosition))
            {
                if (t.VelocityEast.IsInvalid) continue;
                if (t.VelocityNorth.IsInvalid) continue;
                if (t.VelocityUp.IsInvalid) continue;

                var depthOffset = (float)t.LayerPosition.Metres;

                // VL layers supply only velocities here, so their echo intensity and correlation
                // bytes are zero.
                var dc = new DepthCell
                {
                    DepthOffset = (float)t.LayerPosition.Metres,
                    Vel1 = (float)t.VelocityEast.MetresPerSecond,
                    Vel2 = (float)t.VelocityNorth.MetresPerSecond,
                    Vel3 = (float)t.VelocityUp.MetresPerSecond,
                    Vel4 = 0, // Water track speed

                    EI1 = 0,
                    EI2 = 0,
                    EI3 = 0,
                    EI4 = 0,

                    CM1 = 0,
                    CM2 = 0,
                    CM3 = 0,
                    CM4 = 0
                };

                if (!depthcells.ContainsKey(depthOffset))
                {
                    depthcells.Add(depthOffset, dc);
                }
            }

            profileSection.DepthCells = depthcells.Values.ToList();
            // The observation time is the batch time converted back to system time, independent of
            // the RecordingTime chosen above.
            var profileSectionObservation = new AdcpProfileSectionObservation(TimeController.SystemFromUtc(batchMessageUtc), profileSection);
            ProfileSectionObservation.Publish(profileSectionObservation);

            // Resetting after publishing starts the next batch with empty lists and no I1, S1 or
            // QA sentence.
            C1Sentences.Clear();
            CVSentences.Clear();
            VlSentences.Clear();
            I1Sentence = null;
            S1Sentence = null;
            QASentence = null;
        }

        /// <summary>
        /// Callers use this to tell whether a header belongs to the current profile, and each test
        /// goes through the sentence type's ThisIsMe.
        /// </summary>
        public bool SupportedMessage(string header)
        {
            if (NmeaC1.ThisIsMe(header)) return true;
            if (NmeaCV.ThisIsMe(header)) return true;
            if (NmeaVL.ThisIsMe(header)) return true;
            if (NmeaI1.ThisIsMe(header)) return true;
            if (NmeaDbt.ThisIsMe(header)) return true;
            
            return false;
        }
    }
}
