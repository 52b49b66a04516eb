/*
 * Parses an I1 sentence, already split into fields, into instrument setup values: instrument type,
 * head id, beam and cell counts, blanking distance, cell size and coordinate system. The
 * constructor checks the header, then reads each value by its I1Fields position through I1Helpers.
 * The sentence produces no observations and no encoded text, and is shown through its view model.
 */
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.Collections.Generic;

namespace ElleVo.IO.NortekNmea.DataSentences
{
    public class NmeaI1 : NmeaSentence
    {
        public NmeaI1(TimeSpan systemTime)
            : base(systemTime)
        {
        }

        public NmeaI1(TimeSpan systemTime, string[] split)
            : this(systemTime)
        {
            // The header must end in I1; anything else throws ArgumentException before any field
            // is read.
            if (!split[0].EndsWith("I1"))
            {
                throw new ArgumentException();
            }
            this.InstrumentType = I1Helpers.GetInt(split, I1Fields.InstrumentType);
            this.HeadId = I1Helpers.GetInt(split, I1Fields.HeadId);
            this.NumberOfBeams = I1Helpers.GetInt(split, I1Fields.NumberOfBeams);
            this.NumberOfCells = I1Helpers.GetInt(split, I1Fields.NumberOfCells);
            this.CellSize = I1Helpers.GetDistance(split, I1Fields.CellSize);
            this.BlankingDistance = I1Helpers.GetDistance(split, I1Fields.BlankingDistance);
            // The coordinate system is kept as the raw field text, without parsing.
            this.CoordinateSystem = split[(int)I1Fields.CoordinateSystem];
        }

        public int InstrumentType { get; }
        public int HeadId { get; }
        public int NumberOfBeams { get; }
        public int NumberOfCells { get; }
        public Length BlankingDistance { get; }
        public Length CellSize { get; }

        public string CoordinateSystem { get; }

        public override DataSentenceViewModel ViewModel => new ViewModels.NmeaI1ViewModel(this);

        public override string CodeSentence()
        {
            return string.Empty;
        }
        public override List<Observation> ToObservations()
        {
            return new List<Observation>();
        }

        /// <summary>
        /// Uses the same suffix test as the constructor, so a caller can choose this type before
        /// building it.
        /// </summary>
        public static bool ThisIsMe(string header)
        {
            return header.EndsWith("I1");
        }

        public DateTime MessageUtc { get; }
    }
}
