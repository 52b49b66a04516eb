/*
 * Assembles one output cycle of an Octans motion sensor from separate NMEA sentences into one
 * object that hands out observations. Decode is fed one already-split sentence at a time. An HDT
 * heading sentence starts a new cycle and drops the previous cycle's proprietary sentences. Each
 * later sentence is parsed into its own typed object, stamped with the heading's system time, and
 * given the sigma values held here. A running count is compared with an expected count that the
 * ZdaMessageIsIncluded and HasPHROT setters adjust, and MessagecycleCompleted is raised when the
 * two meet. The Get...Observation methods then read from whichever sentences the current cycle
 * holds.
 */
using System;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.IO.IxseaOctans.ViewModels;

namespace ElleVo.IO.IxseaOctans.DataSentences {
	public class OctansDataSentence : NmeaSentence {

        // Octans puts out 7 sensors and only publishes HE if the heading/GPS lock is good
        // so we cannot differentiate missing HE due to CPU timing - it is nice to know
        // if HE goes away due to expected errors.
        bool hasPhRot = false;
        bool zdaMessageIsIncluded { get; set; }

        /// <summary>
        /// Every sub-sentence starts null, so each Get...Observation method returns null until the
        /// matching sentence has been decoded.
        /// </summary>
        public OctansDataSentence(TimeSpan systemTime) : base(systemTime) {
            HehdtDataSentence = null;
            PhtroDataSentence = null;
            PhlinDataSentence = null;
            PhspdDataSentence = null;
            PhcmpDataSentence = null;
            PhinfDataSentence = null;
            PhrotDataSentence = null;
            ZdaDataSentence = null;
            // Six sentences per cycle by default; SetMessageCount adds one each for ZDA and PHROT
            // when included.
            ExpectedMessageCount = 6;
            MessageCount = 0;
            MessagecycleCompleted = false;
            zdaMessageIsIncluded = false;
            useSentenceTime = false;
        }

        /// <summary>
        /// MessageCount counts the sentences decoded in the current cycle. ExpectedMessageCount is
        /// the total that marks the cycle complete.
        /// </summary>
        int ExpectedMessageCount { get; set; } 
        int MessageCount { get; set; }
        /// <summary>
        /// When true, a decoded ZDA replaces the latency of every held sentence with one worked out
        /// from the ZDA's own UTC time.
        /// </summary>
        bool useSentenceTime {get; set; }

        public OctansNmeaHdt HehdtDataSentence { get; set; }
        public PhtroDataSentence PhtroDataSentence { get; set; }
        public PhlinDataSentence PhlinDataSentence { get; set; }
        public PhspdDataSentence PhspdDataSentence { get; set; }
        public PhcmpDataSentence PhcmpDataSentence { get; set; }
        public PhinfDataSentence PhinfDataSentence { get; set; }
        public PhrotDataSentence PhrotDataSentence { get; set; }
        public NmeaZda ZdaDataSentence { get; set; }
        /// <summary>
        /// Decode only ever sets this to true. It stays true until something clears it through the
        /// public setter.
        /// </summary>
        public bool MessagecycleCompleted { get; set; }
        /// <summary>
        /// A new view model is built on every read.
        /// </summary>
        public override DataSentenceViewModel ViewModel => new OctansDataSentenceViewModel(this);
        /// <summary>
        /// The sigma values are copied into each sub-sentence as it is decoded, so a change here
        /// reaches only sentences decoded afterwards. PHCMP, PHINF, PHROT and ZDA receive no sigma.
        /// </summary>
        public Angle SigmaHeading { get; set; }
        public Angle SigmaPitch { get; set; }
        public Angle SigmaRoll { get; set; }
        public Length SigmaHeave { get; set; }
        public Length SigmaSurge { get; set; }
        public Length SigmaSway { get; set; }
        public Speed SigmaHeaveSpeed { get; set; }
        public Speed SigmaSurgeSpeed { get; set; }
        public Speed SigmaSwaySpeed { get; set; }
        public AngularVelocity RollSpeed { get; set; }
        public AngularVelocity PitchSpeed { get; set; }
        public AngularVelocity HeadingSpeed { get; set; }
        /// <summary>
        /// When false, a decoded PHINF overwrites the held heading sentence's validity with its own
        /// heading bit. When true, the heading sentence keeps the validity it was built with, which
        /// is true.
        /// </summary>
        public bool OverrideHeadingStatusFlag { get; set; }

        /// <summary>
        /// This setter is write-only. It matters only when a ZDA is decoded, and switching
        /// ZdaMessageIsIncluded off also clears it.
        /// </summary>
        public bool UseSentenceTime {
            set {
                if (value != useSentenceTime) {
                    useSentenceTime = value;
                }
            }
        }

        /// <summary>
        /// Changing inclusion recomputes the expected count. Switching it off drops any held ZDA
        /// and turns off sentence-time latency, because that latency comes from the ZDA.
        /// </summary>
        public bool ZdaMessageIsIncluded {
            set {
                if (value != zdaMessageIsIncluded) {
                    zdaMessageIsIncluded = value;
                    SetMessageCount();
                    if (!zdaMessageIsIncluded) {
                        if (ZdaDataSentence!=null) {
                            ZdaDataSentence = null;
                        }
                        if (useSentenceTime) {
                            useSentenceTime = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turning PHROT off discards the held PHROT sentence. The expected count depends on
        /// both the ZDA and PHROT settings.
        /// </summary>
        public bool HasPHROT {
            set {
                if (value != hasPhRot) {
                    hasPhRot = value;
                    SetMessageCount();
                    if (!hasPhRot && PhrotDataSentence!=null) {
                        PhrotDataSentence = null;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// PHROT adds one sentence to the count: 7 with ZDA, 6 without, plus one when PHROT is
        /// included.
        /// </summary>
        void SetMessageCount() {
            // Both setters call this after updating their own flag, so the expected count always
            // reflects the current pair of settings.
            if (hasPhRot) {
                ExpectedMessageCount = zdaMessageIsIncluded ? 8 : 7;
            }
            else {
                ExpectedMessageCount = zdaMessageIsIncluded ? 7 : 6;
            }
        }


        /// <summary>
        /// The header in split[0] picks the sentence type. The branches are exclusive, so an
        /// unrecognised header is ignored and leaves the count unchanged. The method returns true
        /// in every case. A field array shorter than a proprietary sentence needs makes that
        /// sentence's constructor throw ArgumentOutOfRangeException, and the exception passes out
        /// of Decode.
        /// </summary>
        public bool Decode(TimeSpan systemTime, string[] split,byte[] data) {
            // HDT opens a new cycle. The proprietary sentences are dropped and the count restarts
            // at 1, so a cycle broken off part-way is discarded rather than merged.
            // ZdaDataSentence is not cleared here.
            if (NmeaHdt.ThisIsMe(split[0])) {
                HehdtDataSentence = new OctansNmeaHdt(systemTime,split) {
                    Latency = this.Latency,
                    Data = data,
                    SigmaHeading = SigmaHeading
                };
                PhtroDataSentence = null;
                PhlinDataSentence = null;
                PhspdDataSentence = null;
                PhcmpDataSentence = null;
                PhinfDataSentence = null;
                PhrotDataSentence = null;
                MessageCount = 1;
            }
            else if (PhtroDataSentence.ThisIsMe(split[0])) {
                PhtroDataSentence = new PhtroDataSentence(HehdtDataSentence != null ? HehdtDataSentence.SystemTime : systemTime, split) {
                    Latency = this.Latency,
                    Data = data,
                    SigmaPitch = this.SigmaPitch,
                    SigmaRoll = this.SigmaRoll
                };
                ++MessageCount;
            }
            else if (PhlinDataSentence.ThisIsMe(split[0])) {
                PhlinDataSentence = new PhlinDataSentence(HehdtDataSentence != null ? HehdtDataSentence.SystemTime : systemTime, split) {
                    Latency = this.Latency,
                    Data = data,
                    SigmaHeave = this.SigmaHeave,
                    SigmaSurge = this.SigmaSurge,
                    SigmaSway = this.SigmaSway
                };
                ++MessageCount;
            }
            else if (PhspdDataSentence.ThisIsMe(split[0])) {
                PhspdDataSentence = new PhspdDataSentence(HehdtDataSentence != null ? HehdtDataSentence.SystemTime : systemTime, split) {
                    Latency = this.Latency,
                    Data = data,
                    SigmaHeaveSpeed = this.SigmaHeaveSpeed,
                    SigmaSurgeSpeed = this.SigmaSurgeSpeed,
                    SigmaSwaySpeed = this.SigmaSwaySpeed
                };
                ++MessageCount;
            }
            else if (PhcmpDataSentence.ThisIsMe(split[0])) {
                PhcmpDataSentence = new PhcmpDataSentence(HehdtDataSentence != null ? HehdtDataSentence.SystemTime : systemTime, split) {
                    Latency = this.Latency,
                    Data = data
                };
                ++MessageCount;
            }
            else if (PhinfDataSentence.ThisIsMe(split[0])) {
                PhinfDataSentence = new PhinfDataSentence(HehdtDataSentence != null ? HehdtDataSentence.SystemTime : systemTime, split) {
                    Latency = this.Latency,
                    Data = data
                };
                //  We can override the heading status flag with our own logic - the one coming out of the Ixsea:
                //  (a) Doesn't take a GyroReady flag into account.
                //  (b) Ignores unlock time after reset - so heading flag = true for a brief period after resets and propagates gigantic error into output. 
                if ((!OverrideHeadingStatusFlag) && HehdtDataSentence != null) HehdtDataSentence.IsValid = PhinfDataSentence.IsHeadingValid;
                // The heave flag is copied whatever OverrideHeadingStatusFlag says. A PHLIN
                // decoded after PHINF keeps IsHeaveValid false, so its heave observation is null.
                if (PhlinDataSentence != null) PhlinDataSentence.IsHeaveValid = PhinfDataSentence.IsHeaveValid;
                ++MessageCount;
            }
            else if (PhrotDataSentence.ThisIsMe(split[0])) {
                PhrotDataSentence = new PhrotDataSentence(HehdtDataSentence != null ? HehdtDataSentence.SystemTime : systemTime, split) {
                    Latency = this.Latency,
                    Data = data,
                };
                ++MessageCount;
            }
            else if(split[0]=="$PHTRH" || split[0] == "$PHHRP") {
                ++MessageCount;
            }
            else if (NmeaZda.ThisIsMe(split[0])) {
                ZdaDataSentence = new NmeaZda(HehdtDataSentence!=null?HehdtDataSentence.SystemTime : systemTime, split) {
                    Latency = this.Latency,
                    Data = data,
                };
                // The sentence-time latency is applied only to sentences already held. A sentence
                // decoded after the ZDA keeps the configured Latency.
                if (useSentenceTime) {
                    var sentenceLatency = LatencyFromMessageTime(ZdaDataSentence.SystemTime, ZdaDataSentence.MessageUtc);
                    ZdaDataSentence.Latency = sentenceLatency;
                    if (HehdtDataSentence != null) HehdtDataSentence.Latency = sentenceLatency;
                    if (PhtroDataSentence != null) PhtroDataSentence.Latency = sentenceLatency;
                    if (PhlinDataSentence != null) PhlinDataSentence.Latency = sentenceLatency;
                    if (PhspdDataSentence != null) PhspdDataSentence.Latency = sentenceLatency;
                    if (PhcmpDataSentence != null) PhcmpDataSentence.Latency = sentenceLatency;
                    if (PhinfDataSentence != null) PhinfDataSentence.Latency = sentenceLatency;
                    if (PhrotDataSentence != null) PhrotDataSentence.Latency = sentenceLatency;
                }
                ++MessageCount;
            }

            // The count must equal the expected value exactly. For example, with 7 expected, the
            // seventh decoded sentence completes the cycle and the count resets to 0. Any
            // sentences that arrive before the next HDT then count up from 0.
            if (MessageCount == ExpectedMessageCount) {
                MessagecycleCompleted = true;
                MessageCount = 0;
            }
            return true;
        }

        /// <summary>
        /// Each getter returns null when its sentence has not been decoded this cycle, or when that
        /// sentence returns null for the observation.
        /// </summary>
        public HeadingObservation GetHeadingObservation() {
            return HehdtDataSentence?.GetHeadingObservation();
        }

        public PitchRollObservation GetPitchRollObservation() {
            return PhtroDataSentence?.GetPitchRollObservation();
        }

        /// <summary>
        /// PHSPD supplies the horizontal, vertical and linear velocity observations. PHCMP supplies
        /// both latitude and speed.
        /// </summary>
        public VelocityHorizontalObservation GetVelocityHorizontalObservation() {
            return PhspdDataSentence?.GetVelocityHorizontalObservation();
        }

        public VelocityVerticalObservation GetVelocityVerticalObservation() {
            return PhspdDataSentence?.GetVelocityVerticalObservation();
        }

        public LinearVelocityObservation GetLinearVelocityObservation() {
            return PhspdDataSentence?.GetLinearVelocityObservation();
        }

        public AngularVelocityObservation GetAngularVelocityObservation() {
            return PhrotDataSentence?.GetAngularVelocityObservation();
        }
        
        public DoubleObservation GetLatitudeDegreesObservation() {
            return PhcmpDataSentence?.GetLatitudeDegreesObservation();
        }

        public SpeedObservation GetSpeedObservation() {
            return PhcmpDataSentence?.GetSpeedObservation();
        }

        /// <summary>
        /// The four status getters come from one PHINF status word and are non-null whenever a
        /// PHINF is held.
        /// </summary>
        public BooleanObservation GetHeadingStatusObservation() {
            return PhinfDataSentence?.GetHeadingStatusObservation();
        }

        public BooleanObservation GetRollStatusObservation() {
            return PhinfDataSentence?.GetRollStatusObservation();
        }

        public BooleanObservation GetPitchStatusObservation() {
            return PhinfDataSentence?.GetPitchStatusObservation();
        }

        public BooleanObservation GetHeaveStatusObservation() {
            return PhinfDataSentence?.GetHeaveStatusObservation();
        }

        public HeaveObservation GetHeaveObservation() {
            return PhlinDataSentence?.GetHeaveObservation();
        }

        public SurgeSwayObservation GetSurgeSwayObservation() {
            return PhlinDataSentence?.GetSurgeSwayObservation();
        }
    }
}
