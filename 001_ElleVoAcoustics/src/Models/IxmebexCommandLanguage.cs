/*
 * Extension methods that append pieces of a command string to a StringBuilder and return the same
 * builder so calls can be chained, plus two fixed lists pairing each CIS value with its display
 * label. Each append method writes its own leading separator (";" or ","), so callers add the
 * pieces in command order without inserting delimiters themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ElleVo.Acoustics.Models
{
    public static class IxmebexCommandLanguage
    {
        public static StringBuilder SCLAppendAddress(this StringBuilder sb, Beacon beacon)
        {
            // A null beacon adds nothing, leaving the builder unchanged.
            if (beacon != null)
            {
                sb.Append(beacon.Address);
            }
            return sb;
        }

        public static StringBuilder SCLAppend(this StringBuilder sb, WakeUpTone value)
        {
            // Flags are written W1 first, then W2: both set gives ";W1;W2", and neither set adds
            // nothing.
            if (value.HasFlag(WakeUpTone.W1))
            {
                sb.Append(@";W1");
            }
            if (value.HasFlag(WakeUpTone.W2))
            {
                sb.Append(@";W2");
            }
            return sb;
        }

        public static StringBuilder SCLAppend(this StringBuilder sb, TelmetryScheme value)
        {
            sb.Append(@";TS");
            // The enum's numeric value is written, so a member with value 2 produces ";TS2".
            sb.Append(((int)value).ToString());
            return sb;
        }

        public static StringBuilder SCLAppendParameter(this StringBuilder sb, string name, string value)
        {
            sb.Append(@",");
            sb.Append(name);
            // A null or empty value leaves just the name after the comma.
            if (!string.IsNullOrEmpty(value))
            {
                sb.Append(value);
            }
            // This replace runs over the whole builder and drops the comma wherever a parameter
            // directly follows a colon. For example, "CMD:" with name "A" and value "5" becomes
            // "CMD:,A5" and then "CMD:A5"; any earlier ":," in the builder collapses too.
            sb.Replace(@":,", @":");
            return sb;
        }

        public static StringBuilder SCLAppendParameter(this StringBuilder sb, string name, bool value)
        {
            return SCLAppendParameter(sb, name, value ? @"1" : @"0");
        }

        public static IEnumerable<System.Tuple<CIS, string>> AvailableCommonInterrogationSignals
        {
            // An iterator: the fifteen pairs CIS1600 to CIS1614 are produced anew on each
            // enumeration, in ascending order.
            get
            {
                yield return Tuple.Create(CIS.CIS1600, @"MF CISxx00");
                yield return Tuple.Create(CIS.CIS1601, @"MF CISxx01");
                yield return Tuple.Create(CIS.CIS1602, @"MF CISxx02");
                yield return Tuple.Create(CIS.CIS1603, @"MF CISxx03");
                yield return Tuple.Create(CIS.CIS1604, @"MF CISxx04");
                yield return Tuple.Create(CIS.CIS1605, @"MF CISxx05");
                yield return Tuple.Create(CIS.CIS1606, @"MF CISxx06");
                yield return Tuple.Create(CIS.CIS1607, @"MF CISxx07");
                yield return Tuple.Create(CIS.CIS1608, @"MF CISxx08");
                yield return Tuple.Create(CIS.CIS1609, @"MF CISxx09");
                yield return Tuple.Create(CIS.CIS1610, @"MF CISxx10");
                yield return Tuple.Create(CIS.CIS1611, @"MF CISxx11");
                yield return Tuple.Create(CIS.CIS1612, @"MF CISxx12");
                yield return Tuple.Create(CIS.CIS1613, @"MF CISxx13");
                yield return Tuple.Create(CIS.CIS1614, @"MF CISxx14");
            }
        }
        public static IEnumerable<Tuple<CIS, string>> AvailableWideband2PlusCommonInterrogationSignals
        {
            // Yields exactly the same fifteen pairs, in the same order, as
            // AvailableCommonInterrogationSignals.
            get
            {
                yield return Tuple.Create(CIS.CIS1600, @"MF CISxx00");
                yield return Tuple.Create(CIS.CIS1601, @"MF CISxx01");
                yield return Tuple.Create(CIS.CIS1602, @"MF CISxx02");
                yield return Tuple.Create(CIS.CIS1603, @"MF CISxx03");
                yield return Tuple.Create(CIS.CIS1604, @"MF CISxx04");
                yield return Tuple.Create(CIS.CIS1605, @"MF CISxx05");
                yield return Tuple.Create(CIS.CIS1606, @"MF CISxx06");
                yield return Tuple.Create(CIS.CIS1607, @"MF CISxx07");
                yield return Tuple.Create(CIS.CIS1608, @"MF CISxx08");
                yield return Tuple.Create(CIS.CIS1609, @"MF CISxx09");
                yield return Tuple.Create(CIS.CIS1610, @"MF CISxx10");
                yield return Tuple.Create(CIS.CIS1611, @"MF CISxx11");
                yield return Tuple.Create(CIS.CIS1612, @"MF CISxx12");
                yield return Tuple.Create(CIS.CIS1613, @"MF CISxx13");
                yield return Tuple.Create(CIS.CIS1614, @"MF CISxx14");
            }
        }
    }
}
