/*
 * Decodes per-cell four-beam velocities from a little-endian buffer, marks missing or out-of-range
 * cells invalid, and averages each beam over its valid cells. ToObservations turns those averages
 * into horizontal and vertical velocity observations. It places them in a reference frame chosen
 * from the coordinate system given at construction. Everything is computed in the constructor, so
 * the arrays and averages are fixed once the object exists.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using System.Linq;
using ElleVo.IO.Trdi.ViewModels;

namespace ElleVo.IO.Trdi.Models
{
    [DataSentenceDescriptor("PD0Velocity")]
    [ObservationTypes(ObservationType.VelocityHorizontal | ObservationType.VelocityVertical)]
    public class VelocityDataSentence : DataSentence
    {
        /// <summary>
        /// The default form allocates 30 cells left at default(Speed) and sets the averages the
        /// same way. It leaves CoordSysType at its enum default.
        /// </summary>
        public VelocityDataSentence(TimeSpan systemTime)
            : base(systemTime)
        {
            NumCells = 30;
            Velocity1 = new Speed[NumCells];
            Velocity2 = new Speed[NumCells];
            Velocity3 = new Speed[NumCells];
            Velocity4 = new Speed[NumCells];

            AvgVelocity1 = default(Speed);
            AvgVelocity2 = default(Speed);
            AvgVelocity3 = default(Speed);
            AvgVelocity4 = default(Speed);

            NumCells = NumCells;
        }

        public VelocityDataSentence(TimeSpan systemTime, byte[] byteArray, int len, int numCells, CoordinateSystemType coordSysType)
            : base(systemTime)
        {
            NumCells = numCells;
            CoordSysType = coordSysType;
            Velocity1 = new Speed[numCells];
            Velocity2 = new Speed[numCells];
            Velocity3 = new Speed[numCells];
            Velocity4 = new Speed[numCells];

            NumCells = numCells;

            Id = Convert.ToUInt16((byteArray[0] | ((byteArray[1] << 8))));
            // Each cell takes 8 bytes after the 2-byte ID: a 42-byte array holds (42 - 2) / 8 = 5
            // cells. With numCells 8, cells 5 to 7 become Speed.Invalid rather than being read
            // past the end.
            var cellsInBuffer = (byteArray.Length - 2) / 8;
            for (int i = 0; i < numCells; i++)
            {
                if (i >= cellsInBuffer)
                {
                    Velocity1[i] = Velocity2[i] = Velocity3[i] = Velocity4[i] = Speed.Invalid;
                    continue;
                }

                // Each beam is a signed millimetre-per-second value, and the short cast keeps
                // negatives, e.g. bytes 0x9C, 0xFF give -100 mm/s = -0.1 m/s.
                Velocity1[i] = Speed.FromMetersPerSecond(0.001 * (short)(byteArray[2 + i * 8] | ((byteArray[3 + i * 8] << 8))));
                Velocity2[i] = Speed.FromMetersPerSecond(0.001 * (short)(byteArray[4 + i * 8] | ((byteArray[5 + i * 8] << 8))));
                Velocity3[i] = Speed.FromMetersPerSecond(0.001 * (short)(byteArray[6 + i * 8] | ((byteArray[7 + i * 8] << 8))));
                Velocity4[i] = Speed.FromMetersPerSecond(0.001 * (short)(byteArray[8 + i * 8] | ((byteArray[9 + i * 8] << 8))));

                // Raw values below -32000 mm/s fall under -32 m/s, and the whole cell is dropped
                // when any of its beams does. All four beams are invalidated together so the beams
                // stay aligned cell by cell.
                if ((Velocity1[i] < Speed.FromMetersPerSecond(-32.0)) || (Velocity2[i] < Speed.FromMetersPerSecond(-32.0)) ||
                    (Velocity3[i] < Speed.FromMetersPerSecond(-32.0)) || (Velocity4[i] < Speed.FromMetersPerSecond(-32.0)))
                {
                    Velocity1[i] = Velocity2[i] = Velocity3[i] = Velocity4[i] = Speed.Invalid;
                }
            }

            // Both invalidation rules clear all four beams of a cell at once, so counting valid
            // cells in Velocity1 stands for the other beams. Each average then covers only valid
            // cells, e.g. 0.10 and 0.20 m/s plus one invalid cell average 0.15 m/s.
            var validCount = Velocity1.Where(s => s.IsValid).Count();
            if (validCount > 0)
            {
                AvgVelocity1 =
                    Speed.FromMetersPerSecond(Velocity1.Where(s => s.IsValid).Select(s => s.MetresPerSecond).Average());
                AvgVelocity2 =
                    Speed.FromMetersPerSecond(Velocity2.Where(s => s.IsValid).Select(s => s.MetresPerSecond).Average());
                AvgVelocity3 =
                    Speed.FromMetersPerSecond(Velocity3.Where(s => s.IsValid).Select(s => s.MetresPerSecond).Average());
                AvgVelocity4 =
                    Speed.FromMetersPerSecond(Velocity4.Where(s => s.IsValid).Select(s => s.MetresPerSecond).Average());

            }
            else
            {
                // With no valid cell, Average would throw on an empty sequence, so all four
                // averages are set to Speed.Invalid instead.
                AvgVelocity1 =
                   Speed.Invalid;
                AvgVelocity2 =
                    Speed.Invalid;
                AvgVelocity3 =
                    Speed.Invalid;
                AvgVelocity4 = Speed.Invalid;
            }
        }

        public override DataSentenceViewModel ViewModel
        {
            get
            {
                return new VelocityDataSentenceViewModel(this);
            }
        }


        // Public Variables
        public int NumCells { get; protected set; }
        public ushort Id { get; protected set; }
        public Speed[] Velocity1 { get; protected set; }
        public Speed[] Velocity2 { get; protected set; }
        public Speed[] Velocity3 { get; protected set; }
        public Speed[] Velocity4 { get; protected set; }
        public Speed AvgVelocity1 { get; protected set; }
        public Speed AvgVelocity2 { get; protected set; }
        public Speed AvgVelocity3 { get; protected set; }
        public Speed AvgVelocity4 { get; protected set; }

        public CoordinateSystemType CoordSysType { get; protected set; }

        /// <summary>
        /// Ship coordinates are reported as Body and instrument coordinates as Instrument; every
        /// other frame is reported as Earth.
        /// </summary>
        public override List<Observation> ToObservations()
        {
            ReferenceFrame referenceFrame = ReferenceFrame.World;
            if (CoordSysType == CoordinateSystemType.Ship)
            {
                referenceFrame = ReferenceFrame.Body;
            }
            else if (CoordSysType == CoordinateSystemType.Instrument)
            {
                referenceFrame = ReferenceFrame.Instrument;
            }

            // Both observations carry ActualSystemTime and are built from the per-beam averages
            // rather than from individual cells.
            return new List<Observation>
            {
                new VelocityHorizontalObservation(ActualSystemTime, referenceFrame, AvgVelocity1, AvgVelocity2, AvgVelocity4, AvgVelocity4),
                new VelocityVerticalObservation(ActualSystemTime, AvgVelocity3, AvgVelocity4)
            };
        }

    }
}
