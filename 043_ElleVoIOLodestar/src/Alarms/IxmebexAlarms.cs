/*
 * Reads a fixed XML file into five lookup tables, one per subsystem (IMU, COMMS, CCA, AHRS, AINS),
 * each mapping an alarm index to its description text. Parse is the only way the tables get
 * filled; the constructor just creates them empty. The file is found in a Data folder beside the
 * assembly that contains this code, so it must be deployed there. Each subsystem element is read
 * with the same attribute-pairing loop, and the file stream is closed only after all five have
 * been read.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;

using ElleVo.Common;

namespace ElleVo.IO.Lodestar.Alarms
{
    /// <summary>
    /// Maps alarm bit positions to descriptions for each subsystem, loaded from
    /// Data/IxmebexAlarms.xml next to the assembly.
    /// </summary>
    public class IxmebexAlarms
    {
        public IxmebexAlarms()
        {
            this.ImuPositionValueDictionary = new Dictionary<int, string>();
            this.CommsPositionValueDictionary = new Dictionary<int, string>();
            this.CcaPositionValueDictionary = new Dictionary<int, string>();
            this.AhrsPositionValueDictionary = new Dictionary<int, string>();
            this.AinsPositionValueDictionary = new Dictionary<int, string>();
        }

        public Dictionary<int, string> ImuPositionValueDictionary { get; set; }

        public Dictionary<int, string> CommsPositionValueDictionary { get; set; }

        public Dictionary<int, string> CcaPositionValueDictionary { get; set; }

        public Dictionary<int, string> AhrsPositionValueDictionary { get; set; }

        public Dictionary<int, string> AinsPositionValueDictionary { get; set; }

        /// <summary>
        /// The root element must be IxmebexAlarms and must hold all five child elements; if one is
        /// missing, Element returns null and the following Attributes call throws.
        /// </summary>
        public static IxmebexAlarms Parse()
        {
            var alarms = new IxmebexAlarms();
            var exeLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var path = Path.Combine(
                exeLocation,
                @"Data", "IxmebexAlarms.xml");
            // Shared read access lets other readers keep the file open at the same time.
            var stream = File.Open(path,FileMode.Open, FileAccess.Read, FileShare.Read);
            var element = XDocument.Load(stream).Element(@"IxmebexAlarms");

            var imuElement = element.Element(@"IMU");
            // POS and DESC attributes are paired by document order. A POSn attribute records n,
            // and its value becomes the key; a later DESCn with the same n stores its value under
            // that key. For example, POS3="12" followed by DESC3="text" adds 12 → "text". A DESC
            // whose number differs from the last POS, or that comes before it, is skipped, and
            // attributes with other prefixes are ignored.
            var imuPos = 0;
            var imuIndex = 0;
            foreach (var attribute in imuElement.Attributes())
            {
                var name = attribute.Name.LocalName;
                if (name.StartsWith("POS"))
                {
                    // The characters after POS must form an integer, and so must the attribute
                    // value; otherwise int.Parse throws and loading stops.
                    imuPos = int.Parse(name.Substring(3));
                    imuIndex = int.Parse(attribute.Value);
                }
                else if (name.StartsWith("DESC") && int.Parse(name.Substring(4)) == imuPos)
                {
                    // Add throws if two POS attributes in one element carry the same value, so
                    // each index may appear only once per subsystem.
                    alarms.ImuPositionValueDictionary.Add(imuIndex, attribute.Value);
                }
            }

            // The remaining four blocks repeat the IMU loop unchanged except for the element name
            // and the target dictionary.
            var commsElement = element.Element(@"COMMS");
            var commsPos = 0;
            var commsIndex = 0;
            foreach (var attribute in commsElement.Attributes())
            {
                var name = attribute.Name.LocalName;
                if (name.StartsWith("POS"))
                {
                    commsPos = int.Parse(name.Substring(3));
                    commsIndex = int.Parse(attribute.Value);
                }
                else if (name.StartsWith("DESC") && int.Parse(name.Substring(4)) == commsPos)
                {
                    alarms.CommsPositionValueDictionary.Add(commsIndex, attribute.Value);
                }
            }


            var ccaElement = element.Element(@"CCA");
            var ccaPos = 0;
            var ccaIndex = 0;
            foreach (var attribute in ccaElement.Attributes())
            {
                var name = attribute.Name.LocalName;
                if (name.StartsWith("POS"))
                {
                    ccaPos = int.Parse(name.Substring(3));
                    ccaIndex = int.Parse(attribute.Value);
                }
                else if (name.StartsWith("DESC") && int.Parse(name.Substring(4)) == ccaPos)
                {
                    alarms.CcaPositionValueDictionary.Add(ccaIndex, attribute.Value);
                }
            }

            var ahrsElement = element.Element(@"AHRS");
            var ahrsPos = 0;
            var ahrsIndex = 0;
            foreach (var attribute in ahrsElement.Attributes())
            {
                var name = attribute.Name.LocalName;
                if (name.StartsWith("POS"))
                {
                    ahrsPos = int.Parse(name.Substring(3));
                    ahrsIndex = int.Parse(attribute.Value);
                }
                else if (name.StartsWith("DESC") && int.Parse(name.Substring(4)) == ahrsPos)
                {
                    alarms.AhrsPositionValueDictionary.Add(ahrsIndex, attribute.Value);
                }
            }
            
            var insElement = element.Element(@"AINS");
            var insPos = 0;
            var insIndex = 0;
            foreach (var attribute in insElement.Attributes())
            {
                var name = attribute.Name.LocalName;
                if (name.StartsWith("POS"))
                {
                    insPos = int.Parse(name.Substring(3));
                    insIndex = int.Parse(attribute.Value);
                }
                else if (name.StartsWith("DESC") && int.Parse(name.Substring(4)) == insPos)
                {
                    alarms.AinsPositionValueDictionary.Add(insIndex, attribute.Value);
                }
            }

            stream.Close();


            return alarms;
        }
    }
}
