/*
 * An SST 6 beacon identified by a five-digit address drawn from a fixed set. When the address
 * changes, the beacon renames itself and derives its interrogate and reply channel strings from
 * the digits. XML serialization adds a type name, a version and the address on top of the base
 * beacon's data. Each instance creates an Sst6UsblCode sensor that reads its channels and
 * turnaround time from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Acoustics.Models
{
    public class Sst6Beacon : Beacon
    {
        public const string TypeName = "SST 6";

        /// <summary>
        /// A single fixed 320 ms turnaround that every instance shares.
        /// </summary>
        private static TimeSpan TAT = TimeSpan.FromMilliseconds(320);

        #region Static Properties

        /// <summary>
        /// Builds "1" + two-digit group (00–15) + two-digit code (01–95), which gives 1520
        /// addresses. Example: i=3 and j=7 give "10307". The first address is "10001".
        /// </summary>
        public static IEnumerable<string> Addresses
        {
            get
            {
                for (int i = 0; i <= 15; ++i)
                {
                    for (int j = 1; j <= 95; ++j)
                    {
                        yield return string.Format("1{0:D2}{1:D2}", i, j);
                    }
                }
            }
        }

        #endregion Static Properties

        #region Constructor/Destructor

        public Sst6Beacon()
            : this(Guid.NewGuid())
        {
        }

        public Sst6Beacon(Guid id)
            : base(id)
        {
            // New beacons default to the first address, "10001".
            Address = Addresses.First();
            UsblSensor = new Sst6UsblCode(this);
        }

        #endregion Constructor/Destructor

        #region IXSerialize Implementation

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            element.Add(new XAttribute("Type", TypeName),
                new XAttribute("Version", "1.0"),
                new XElement("Address", Address));
            return element;
        }


        public override void FromXElement(XElement element)
        {
            if (element == null) { return; }

            base.FromXElement(element);

            // If the Address element is missing, the current address is kept.
            Address = (string)element.Element("Address") ?? Address;
        }

        #endregion IXSerialize Implementation

        #region Properties

        public override string DisplayTypeName
        {
            get { return TypeName; }
        }

        public string InterrogateChannel { get; private set; }

        public string ReplyChannel { get; private set; }

        public TimeSpan TurnAroundTime
        {
            get { return TAT; }
        }

        #endregion Properties

        #region Protected Methods

        /// <summary>
        /// Example: "10307" gives InterrogateChannel "UIS 0307" and ReplyChannel "GRS 07".
        /// Substring(1) drops the leading "1", and Substring(3) keeps the last two digits. An
        /// address shorter than three characters throws here.
        /// </summary>
        protected override void HandleAddressChanged(string newAddress)
        {
            Name = FormatName(Name, newAddress);
            InterrogateChannel = "UIS " + newAddress.Substring(1);
            ReplyChannel = "GRS " + newAddress.Substring(3);
        }

        #endregion Protected Methods

        #region Static Methods

        public static string FormatName(string currentName, string address)
        {
            if (string.IsNullOrWhiteSpace(currentName))
            {
                return "SST 6 " + address;
            }

            // Replaces every run of five digits in the name with the address. A null address
            // removes them instead. Example: "SST 6 10001" with "10307" becomes "SST 6 10307".
            return Regex.Replace(currentName, @"\d{5}", match => address ?? "");
        }

        #endregion Static Methods
    }
}
