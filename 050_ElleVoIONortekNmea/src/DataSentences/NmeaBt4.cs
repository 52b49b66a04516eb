/*
 * Decodes a BT4 sentence, already split into fields, into speed, direction, figure of merit and
 * distance to bottom. Bt4Helpers turn the Bt4Fields enum into an array index and wrap the parsed
 * numbers in Speed, Angle or Length units. NmeaBt4.ThisIsMe is the header test the decode strategy
 * runs before handing the split to its BT4 strategy, and the constructor repeats that test on
 * split[0].
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ElleVo.IO.NortekNmea.ViewModels;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.NortekNmea.DataSentences
{
    // http://help.imagenex.com/690_690D_Profiling_System/BT4.html
    static class Bt4Helpers
    {
        
        /// <summary>
        /// There is no blank check here, unlike CommonHelpers.GetDouble, so an empty field makes
        /// double.Parse throw a FormatException and the constructor fails.
        /// </summary>
        public static double GetDouble(this string[] split, Bt4Fields field)
        {
            return double.Parse(split[(int)field], NumberStyles.Any, CultureInfo.InvariantCulture);
        }

        public static Speed GetMPs(this string[] split, Bt4Fields field)
        {
            var sog = split.GetDouble(field);
            return Speed.FromMetersPerSecond(sog);
        }

        public static Angle GetDirection(this string[] split, Bt4Fields field)
        {
            var hdgDegrees = split.GetDouble(field);
            var angle = Angle.FromDegrees(hdgDegrees);
            return angle;
        }
    }

    public class NmeaBt4 : NmeaSentence
    {
        public NmeaBt4(TimeSpan systemTime) : base(systemTime)
        {
        }

        public NmeaBt4(TimeSpan systemTime, string[] split) : this(systemTime)
        {
            // Only the suffix is checked, so any talker prefix before BT4 is accepted; a mismatch
            // throws ArgumentException before any field is read.
            if (!split[0].EndsWith("BT4"))
            {
                throw new ArgumentException();
            }
            CurrentSpeed = split.GetMPs(Bt4Fields.SpeedOverGround);
            TrueCurrentDirection = split.GetDirection(Bt4Fields.Direction);
            FigureOfMerit = split.GetDouble(Bt4Fields.FigureOfMerit);
            DistanceToBottom = Length.FromMetres(split.GetDouble(Bt4Fields.DistanceToBottom));
        }

        public Speed CurrentSpeed { get; }
        public double FigureOfMerit { get; }

        public Angle TrueCurrentDirection { get; }

        public Length DistanceToBottom { get; }

        public override DataSentenceViewModel ViewModel => new NmeaBt4ViewModel(this);

        public override string CodeSentence() => string.Empty;

        public override List<Observation> ToObservations()
        {
            var observations = new List<Observation>();
            return observations;
        }
        
        public static bool ThisIsMe(string header)
        {
            return header.EndsWith("BT4");
        }
    }
}
