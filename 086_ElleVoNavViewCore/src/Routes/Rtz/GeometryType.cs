using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace ElleVo.NavViewCore.Routes.Rtz
{
    [GeneratedCode("xsd", "4.8.3928.0")]
    [System.Xml.Serialization.XmlType(Namespace="http://www.cirm.org/RTZ/1/2")]
    [System.Serializable()]
    public enum GeometryType {
        
        Loxodrome,
        
        Orthodrome,
    }
}
