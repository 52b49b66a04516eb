/*
 * Describes a transducer's band, type and list of power levels, parsed from a report parameter
 * field or read from XML. Power levels are written to XML as one comma-separated string through
 * PowerString, which Create splits back into integers.
 */
using ElleVo.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.Acoustics.Models
{
    public class Transducer
    {
        /// <summary>
        /// Create a Transducer from xml
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static Transducer Create(XElement element)
        {
            // Band and Type are read through GetElementValue with None passed as the default. A
            // missing Power element or a non-integer entry throws, and the catch returns null.
            if (element != null)
                try
                {
                    return new Transducer
                    {
                        Band = element.GetElementValue("Band", TransducerBand.None),
                        Type = element.GetElementValue("Type", TransducerType.None),
                        Power = new List<int>(element.Element("Power").Value.Split(',').Select(x => int.Parse(x)))
                    };
                }
                catch { }

            return null;
        }

        private Transducer()
        {
        }

        /// <summary>
        /// Create a Transducer from report parameter.
        /// </summary>
        /// <param name="parameterField"></param>
        public Transducer(string parameterField)
        {
            var toks = parameterField.Split(new char[] { ';' });
            // With three or fewer tokens nothing is set: Band and Type keep their defaults and
            // Power stays null. Enum.Parse needs an exact member name and throws otherwise.
            if (toks.Length > 3)
            {
                this.Band = (TransducerBand)(Enum.Parse(typeof(TransducerBand), toks[1]));
                this.Type = (TransducerType)(Enum.Parse(typeof(TransducerType), toks[2]));
                this.Power = new List<int>();
                // A fourth token without a dash starts a plain list, and every token from there on
                // is taken as a power level.
                if (!toks[3].Contains('-'))
                {
                    for (int i = 3; i < toks.Length; i++)
                    {
                        this.Power.Add(int.Parse(toks[i]));
                    }
                }
                else
                {
                    var pwrToks = toks[3].Split(new char[] { '-' });
                    var min = int.Parse(pwrToks[0]);
                    var max = int.Parse(pwrToks[1]);
                    // A dash gives an inclusive range stepped by 3: "30-39" yields 30, 33, 36 and
                    // 39, while "30-38" stops at 36.
                    for (int p = min; p <= max; p += 3)
                    {
                        this.Power.Add(p);
                    }
                }
            }
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("Band", Band),
                new XElement("Type", Type),
                new XElement("Power", PowerString));
        }


        public TransducerBand Band { get; set; }
        public TransducerType Type { get; set; }
        public IList<int> Power { get; set; }
        public string PowerString { get { return string.Join(",", Power); } }
    }
}
