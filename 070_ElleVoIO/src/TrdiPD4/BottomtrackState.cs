/*
 * Holds five bottom-track settings as raw numbers and turns them into commands made of a
 * two-letter prefix followed by the value. It also reads the values back from lines of that same
 * shape. BottomTrackReadable wraps one of these state objects and gives converted views of it.
 * Error velocity is stored in thousandths of a metre per second and max depth in tenths of a
 * metre, so a set through the wrapper writes the scaled integer into the shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.IO.TrdiPD4.Models;

namespace ElleVo.IO.TrdiPD4
{
    internal class BottomTrackState : ICommandSet
    {
        public byte BA { get; set; }

        public byte BC { get; set; }

        public int BE { get; set; }

        public int BP { get; set; }

        public int BX { get; set; }

        /// <summary>
        /// Yields the commands in fixed order BA, BC, BE, BP, BX; for example, BX 2000 gives
        /// "BX2000".
        /// </summary>
        public IEnumerable<string> Commands
        {
            get
            {
                yield return $@"BA{BA}";
                yield return $@"BC{BC}";
                yield return $@"BE{BE}";
                yield return $@"BP{BP}";
                yield return $@"BX{BX}";
            }
        }

        public void UpdateFromCommands(IEnumerable<string> data)
        {
            foreach (string line in data)
            {
                // Drops the two-letter prefix and keeps the first space-separated token, so "BP 5
                // x" gives "5". A line shorter than two characters makes Substring throw, and a
                // bare prefix such as "BA" makes the Parse below throw on an empty token.
                var lineParts = line.Substring(2).Trim().Split(' ');
                var firstPart = lineParts.First();

                // Lines with none of the five prefixes are skipped; a value out of range, such as
                // BA300, makes byte.Parse throw.
                if (line.StartsWith("BA"))
                {
                    BA = byte.Parse(firstPart);
                    continue;
                }
                if (line.StartsWith("BC"))
                {
                    BC = byte.Parse(firstPart);
                    continue;
                }
                if (line.StartsWith("BE"))
                {
                    BE = int.Parse(firstPart);
                    continue;
                }
                if (line.StartsWith("BP"))
                {
                    BP = int.Parse(firstPart);
                    continue;
                }
                if (line.StartsWith("BX"))
                {
                    BX = int.Parse(firstPart);
                    continue;
                }
            }
        }
    }

    internal class BottomTrackReadable
    {
        public BottomTrackState State { get; }

        public BottomTrackReadable(BottomTrackState state)
        {
            State = state;
        }

        public byte AmplitudeThreshold
        {
            get => State.BA;
            set => State.BA = value;
        }

        public byte CorrelationThreshod
        {
            get => State.BC;
            set => State.BC = value;
        }

        public Common.Units.Speed ErrorVelocityThreshold
        {
            // BE 500 reads as 0.5 m/s.
            get => Common.Units.Speed.FromMetersPerSecond(State.BE / 1000.0);
            // The cast truncates toward zero, so 0.0129 m/s becomes 12.9 and is stored as 12.
            set => State.BE = (int) (value.MetresPerSecond * 1000.0);
        }

        public int PingsPerEnsemble
        {
            get => State.BP;
            set => State.BP = value;
        }

        public Common.Units.Length MaxDepth
        {
            // BX 2000 reads as 200 m; a set of 12.34 m stores 123.
            get => Common.Units.Length.FromMetres(State.BX / 10.0);
            set => State.BX = (int) (value.Metres * 10.0);
        }
    }
}
