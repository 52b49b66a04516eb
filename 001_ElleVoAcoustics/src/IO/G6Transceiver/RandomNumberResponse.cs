/*
 * Reads the unit's address and the text after the RN prefix from a reply; if several RN fields
 * appear the last one wins, and if none does RandomNumber stays null.
 */
using ElleVo.Acoustics.Models;
using ElleVo.Common;
using ElleVo.Common.Time;
using System;
using System.Linq;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    public class RandomNumberResponse : G6TransceiverResponse
    {
        public RandomNumberResponse(ParameterList parameterList, TimeSpan systemTime)
                    : base(parameterList, systemTime)
        {

            Address = parameterList.First().Field.Split(':').Last();

            foreach (Parameter parameter in parameterList)
            {
                if (parameter.Field.StartsWith("RN"))
                {
                    RandomNumber = parameter.Field.Substring(2);
                }
            }      
        }

        public string Address { get; private set; }
        public string RandomNumber { get; private set; }
    }
}
