/*
 * Keeps pitch and roll corrections with their sigmas and applies them to PitchRollObservation
 * values. The result is a new observation; the one passed in is not changed. Settings load from
 * XML with Angle.Empty for any value the cast cannot supply, and save back under the same four
 * element names.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations
{
    public class PitchRollConfiguration : IObservationConfiguration
    {
        public PitchRollConfiguration()
        {
            PitchCorrection = Angle.Empty;
            RollCorrection = Angle.Empty;
            PitchCorrectionSigma = Angle.Empty;
            RollCorrectionSigma = Angle.Empty;
        }

        public PitchRollConfiguration(XElement xElement)
        {
            // The nullable cast plus ?? puts Angle.Empty in place whenever the cast yields null,
            // so any of the four elements may be left out.
            PitchCorrection = (Angle?) xElement.Element("PitchCorrection") ?? Angle.Empty;
            RollCorrection = (Angle?) xElement.Element("RollCorrection") ?? Angle.Empty;
            PitchCorrectionSigma = (Angle?) xElement.Element("SigmaPitchCorrection") ?? Angle.Empty;
            RollCorrectionSigma = (Angle?) xElement.Element("SigmaRollCorrection") ?? Angle.Empty;
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                PitchCorrection.ToXElement("PitchCorrection"),
                RollCorrection.ToXElement("RollCorrection"),
                PitchCorrectionSigma.ToXElement("SigmaPitchCorrection"),
                RollCorrectionSigma.ToXElement("SigmaRollCorrection"));
        }

        public Angle PitchCorrection { get; set; }
        public Angle RollCorrection { get; set; }
        public Angle PitchCorrectionSigma { get; set; }
        public Angle RollCorrectionSigma { get; set; }

        public PitchRollObservation ApplyCorrection(PitchRollObservation observation)
        {
            // When both corrections are empty the input instance is returned as is, and the
            // correction sigmas are not folded in even if they are set.
            if (PitchCorrection.IsEmpty && RollCorrection.IsEmpty)
                return observation;

            // Sigmas combine as root-sum-square in radians. For example, an observed 0.003 rad
            // with a 0.004 rad correction sigma gives sqrt(0.000009 + 0.000016) = 0.005 rad.
            var pitchSigma = Angle.FromRadians(Math.Sqrt(Math.Pow(observation.SigmaPitch.Radians, 2) +
                                                         Math.Pow(PitchCorrectionSigma.Radians, 2)));
            var rollSigma = Angle.FromRadians(Math.Sqrt(Math.Pow(observation.SigmaRoll.Radians, 2) +
                                                        Math.Pow(RollCorrectionSigma.Radians, 2)));
            return new PitchRollObservation(observation.SystemTime, (observation.Pitch + PitchCorrection).Normalize(),
                (observation.Roll + RollCorrection).Normalize(), pitchSigma, rollSigma);
        }

        public override string ToString()
        {
            return $"P:{PitchCorrection.ToString("d.dd°")}, R:{RollCorrection.ToString("d.dd°")}";
        }
    }
}
