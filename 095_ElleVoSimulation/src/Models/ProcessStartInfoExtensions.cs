/*
 * Copies, serializes and restores only the FileName and Arguments of a ProcessStartInfo.
 * ToXElement writes them as two child elements, and FromXElement reads those same child names back
 * into an existing instance.
 */
using System.Diagnostics;
using System.Xml.Linq;

namespace ElleVo.Simulation.Models
{
    internal static class ProcessStartInfoExtensions
    {
        /// <summary>
        /// The new instance takes only FileName and Arguments; every other setting keeps its
        /// default.
        /// </summary>
        public static ProcessStartInfo CopyConstructor(this ProcessStartInfo other)
        {
            return new ProcessStartInfo()
            {
                FileName = other.FileName,
                Arguments = other.Arguments
            };
        }

        public static XElement ToXElement(this ProcessStartInfo processStartInfo, XName name)
        {
            return new XElement(name,
                new XElement("FileName", processStartInfo.FileName),
                new XElement("Arguments", processStartInfo.Arguments));
        }

        public static void FromXElement(this ProcessStartInfo processStartInfo, XElement element)
        {
            // A null element leaves the instance unchanged.
            if (element == null)
                return;
            // Casting a missing child element to string gives null, so ?? keeps the current value
            // instead of clearing it.
            processStartInfo.FileName = (string)element.Element("FileName") ?? processStartInfo.FileName;
            processStartInfo.Arguments = (string)element.Element("Arguments") ?? processStartInfo.Arguments;
        }
    }
}
