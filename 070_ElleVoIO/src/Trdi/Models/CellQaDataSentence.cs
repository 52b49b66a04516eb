/*
 * Splits a buffer of four bytes per cell, after a leading little-endian identifier, into four
 * parallel byte arrays. Cells beyond what the buffer holds stay zero.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Trdi.Models
{
    public class CellQaDataSentence : DataSentence
    {
        /// <summary>
        /// The default form allocates 30 zeroed cells and leaves ID at 0.
        /// </summary>
        public CellQaDataSentence(TimeSpan systemTime)
            : base(systemTime)
        {
            numCells = 30;
            Field1 = new byte[numCells];
            Field2 = new byte[numCells];
            Field3 = new byte[numCells];
            Field4 = new byte[numCells];
        }

        public CellQaDataSentence(TimeSpan systemTime, byte[] byteArray, int len, int numCells)
            : base(systemTime)
        {
            this.numCells = numCells;
            Field1 = new byte[numCells];
            Field2 = new byte[numCells];
            Field3 = new byte[numCells];
            Field4 = new byte[numCells];

            ID = Convert.ToUInt16((byteArray[0] | ((byteArray[1] << 8))));
            // The cell count is capped by what the buffer holds after the 2-byte ID: with numCells
            // 30 and an 82-byte array, (82 - 2) / 4 = 20 cells are filled and cells 20 to 29 stay
            // zero.
            var cellsInBuffer = Math.Min(numCells, (byteArray.Length - 2) / 4);
            for (int i = 0; i < cellsInBuffer; i++)
            {
                Field1[i] = byteArray[2 + i * 4];
                Field2[i] = byteArray[3 + i * 4];
                Field3[i] = byteArray[4 + i * 4];
                Field4[i] = byteArray[5 + i * 4];
            }
        }

        // Public Variables
        public int numCells { get; protected set; }
        public ushort ID { get; protected set; }
        public byte[] Field1 { get; protected set; }
        public byte[] Field2 { get; protected set; }
        public byte[] Field3 { get; protected set; }
        public byte[] Field4 { get; protected set; }


        /// <summary>
        /// Adds nothing beyond the base result.
        /// </summary>
        public override List<Observation> ToObservations()
        {
            return base.ToObservations();
        }
    }
}
