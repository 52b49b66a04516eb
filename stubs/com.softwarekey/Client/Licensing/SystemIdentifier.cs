// Stand-in for com.softwarekey (SoftwareKey licence client): an identifier of this machine, and the activation data built from such identifiers.
using System.Collections.Generic;
using System.Security;
using System.Text;

namespace com.softwarekey.Client.Licensing
{
    /// <summary>
    /// One identifier of the machine. This stand-in computes none (see
    /// NetworkSession.CurrentIdentifiers), so the activation data it builds identifies nothing.
    /// </summary>
    public abstract class SystemIdentifier
    {
        /// <summary>The activation data XML for the given identifiers, one element for each.</summary>
        public static string GenerateActivationDataXml(IList<SystemIdentifier> identifiers)
        {
            var xml = new StringBuilder("<ActivationData>");
            if (identifiers != null)
            {
                foreach (var identifier in identifiers)
                {
                    if (identifier != null)
                        xml.Append("<SystemIdentifier Type=\"").Append(SecurityElement.Escape(identifier.GetType().Name)).Append("\" />");
                }
            }

            return xml.Append("</ActivationData>").ToString();
        }
    }
}
