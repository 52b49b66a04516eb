/*
 * Carries a file name and seven numeric values as a data contract serialized under the element
 * name Visual with an empty namespace, so its XML carries no namespace. Each property is a
 * serialized member, and ToString joins them all into one readable line.
 */
namespace ElleVo.NetworkServices.NavView
{
    [System.Runtime.Serialization.DataContractAttribute(Name = "Visual", Namespace = "")]
    public class VisualDTO
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Filename { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public double Cx { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public double Cy { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public double Cz { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public double Rx { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public double Ry { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public double Rz { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public double SF { get; set; }

        public override string ToString()
        {
            // Filename comes first without a label and each number follows with its label, for
            // example "a.obj, Cx:1, Cy:0, Cz:0, Rx:0, Ry:0, Rz:0, SF:1".
            return $"{Filename}, Cx:{Cx}, Cy:{Cy}, Cz:{Cz}, Rx:{Rx}, Ry:{Ry}, Rz:{Rz}, SF:{SF}";
        }
    }
}
