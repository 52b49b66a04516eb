/*
 * Presents a GAPS PTSA USBL sentence as read-only properties for a property grid, grouped by their
 * Category attributes into PTSAG and Position sections. Update swaps in a newer sentence only when
 * it is a GAPS PTSA sentence. Every getter reads the current sentence through a private cast, so
 * the values shown follow the latest sentence accepted. The X and Y columns change meaning with
 * the sentence subtype: latitude and longitude for PTSAG, and lengths otherwise.
 */
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.IO.Usbl.DataSentences;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using System.ComponentModel;

namespace ElleVo.IO.Usbl.ViewModels
{
    [DisplayName("GAPS")]
    public class GapsPtsaDataSentenceViewModel : DataSentenceViewModel
    {
        public GapsPtsaDataSentenceViewModel(GapsPtsaDataSentence gapsPtsaDataSentence)
            : base(gapsPtsaDataSentence)
        {
        }

        /// <summary>
        /// A sentence of any other type is ignored, and the sentence already shown stays in place.
        /// This method only ever assigns a GapsPtsaDataSentence, which is what lets the getters
        /// below dereference the cast result directly.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is GapsPtsaDataSentence)
            {
                GapsPtsaDataSentence localGapsPtsaDataSentence = dataSentence as GapsPtsaDataSentence;
                if (localGapsPtsaDataSentence != null)
                {
                    this.DataSentence = localGapsPtsaDataSentence;
                }
            }
        }

        /// <summary>
        /// Typed view of the base DataSentence. The as-cast yields null if the base holds another
        /// type, and every getter below would then throw when it dereferences the result.
        /// </summary>
        private GapsPtsaDataSentence GapsPtsaDataSentence
        {
            get
            {
                return this.DataSentence as GapsPtsaDataSentence;
            }
        }

        /// <summary>
        /// Hidden from the grid by Browsable(false) and used as the display label. The suffix comes
        /// from whichever subtype check matches. A sentence that is none of PTSAG, PTSAX or PTSAY
        /// falls back to plain GAPS.
        /// </summary>
        [Browsable(false)]
        public override string Name
        {
            get
            {
                if (this.GapsPtsaDataSentence is GapsPtsagDataSentence)
                {
                    return "GAPS - PTSAG";
                }
                else if (this.GapsPtsaDataSentence is GapsPtsaxDataSentence)
                {
                    return "GAPS - PTSAX";
                }
                else if (this.GapsPtsaDataSentence is GapsPtsayDataSentence)
                {
                    return "GAPS - PTSAY";
                }
                else
                {
                    return "GAPS";
                }
            }
        }

        [Category("PTSAG")]
        [DisplayName("Recurrence Frame #")]
        [Description("Reurrence frame number")]
        public int RecurrenceFrameNumber
        {
            get
            {
                return this.GapsPtsaDataSentence.RecurrenceFrameNumber;
            }
        }

        [Category("PTSAG")]
        [DisplayName("Message Time")]
        [Description("Time included in message")]
        public string MessageTime
        {
            get
            {
                return this.GapsPtsaDataSentence.MessageDateTime.ToTimeUserString();
            }
        }

        [Category("PTSAG")]
        [DisplayName("Transponder #")]
        [Description("Transponder ID")]
        public string TransponderNumber
        {
            get
            {
                return this.GapsPtsaDataSentence.Id;
            }
        }

        /// <summary>
        /// The validity flag passes through from the sentence as a raw integer, with no
        /// interpretation here.
        /// </summary>
        [Category("Position")]
        [DisplayName("Position Validity")]
        [Description("Validity of the position")]
        public int PositionValidity
        {
            get
            {
                return this.GapsPtsaDataSentence.PositionValidity;
            }
        }

        /// <summary>
        /// For PTSAG this column shows latitude in degrees and decimal minutes, and for PTSAY it
        /// shows UsblDataX. For PTSAX and any other subtype it shows UsblDataY, so X and Y are
        /// crossed relative to PTSAY. Each length carries the sentence's own unit and is formatted
        /// with thousands separators and one decimal.
        /// </summary>
        [Category("Position")]
        [DisplayName("X")]
        [Description("Message X term")]
        public string UsblX
        {
            get
            {
                if (this.GapsPtsaDataSentence is GapsPtsagDataSentence)
                {
                    return this.GapsPtsaDataSentence.UsblData.Geographic2D.Lat.ToString("dd m.mmmmm i");
                }
                else if (this.GapsPtsaDataSentence is GapsPtsayDataSentence)
                {
                    return new Length(this.GapsPtsaDataSentence.UsblData.UsblDataX, this.GapsPtsaDataSentence.UsblData.LengthUnit).ToString("#,##0.0 u");
                }
                else
                {
                    return new Length(this.GapsPtsaDataSentence.UsblData.UsblDataY, this.GapsPtsaDataSentence.UsblData.LengthUnit).ToString("#,##0.0 u");
                }
            }
        }

        /// <summary>
        /// This mirrors UsblX. It shows longitude for PTSAG, UsblDataY for PTSAY, and UsblDataX for
        /// PTSAX and other subtypes.
        /// </summary>
        [Category("Position")]
        [DisplayName("Y")]
        [Description("Message Y term")]
        public string UsblY
        {
            get
            {
                if (this.GapsPtsaDataSentence is GapsPtsagDataSentence)
                {
                    return this.GapsPtsaDataSentence.UsblData.Geographic2D.Lon.ToString("dd m.mmmmm i");
                }
                else if (this.GapsPtsaDataSentence is GapsPtsayDataSentence)
                {
                    return new Length(this.GapsPtsaDataSentence.UsblData.UsblDataY, this.GapsPtsaDataSentence.UsblData.LengthUnit).ToString("#,##0.0 u");
                }
                else
                {
                    return new Length(this.GapsPtsaDataSentence.UsblData.UsblDataX, this.GapsPtsaDataSentence.UsblData.LengthUnit).ToString("#,##0.0 u");
                }
            }
        }

        /// <summary>
        /// Unlike X and Y, this returns a Length object rather than a preformatted string, so its
        /// formatting is left to the Length type.
        /// </summary>
        [Category("Position")]
        [DisplayName("Z")]
        [Description("Calculated depth")]
        public Length UsblZ
        {
            get
            {
                return this.GapsPtsaDataSentence.UsblData.Z;
            }
        }

        [Category("Position")]
        [DisplayName("Depth Validity")]
        [Description("Validity of the depth")]
        public int DepthValidity
        {
            get
            {
                return this.GapsPtsaDataSentence.DepthValidity;
            }
        }

        /// <summary>
        /// The depth the sensor itself reports, kept apart from the calculated Z above.
        /// </summary>
        [Category("Position")]
        [DisplayName("Sensor Depth")]
        [Description("Sensor depth")]
        public Length DepthSensor
        {
            get
            {
                return this.GapsPtsaDataSentence.DepthSensor;
            }
        }
    }
}
