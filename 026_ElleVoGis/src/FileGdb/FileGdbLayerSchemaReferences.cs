/*
 * Classes that System.Xml.Serialization maps onto parts of a table's XML definition: the field
 * array of an index, and the spatial reference of a geometry field, which is given both as WKT
 * text and as a numeric WKID. Each property simply passes its value to and from a backing field
 * with no checks, so the serializer writes back exactly what it read.
 */
namespace ElleVo.Gis.FileGdb
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class IndexesIndexFields
    {
        /// <summary>
        /// This backs FieldArray. Because of XmlArrayItem, the array is read and written as a
        /// FieldArray element with one Field child per entry. IsNullable=false means a null entry
        /// gets no nil element.
        /// </summary>
        private IndexesIndexFieldsFieldArrayField[] fieldArrayField;

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Field", IsNullable=false)]
        public IndexesIndexFieldsFieldArrayField[] FieldArray
        {
            get
            {
                return this.fieldArrayField;
            }
            set
            {
                this.fieldArrayField = value;
            }
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class FieldsFieldGeometryDefSpatialReference
    {
        private string wKTField;

        /// <summary>
        /// This is an int, so a definition without a WKID element leaves it at 0 after
        /// deserialization.
        /// </summary>
        private int wKIDField;

        /// <remarks/>
        public string WKT
        {
            get
            {
                return this.wKTField;
            }
            set
            {
                this.wKTField = value;
            }
        }

        /// <remarks/>
        public int WKID
        {
            get
            {
                return this.wKIDField;
            }
            set
            {
                this.wKIDField = value;
            }
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class IndexesIndexFieldsFieldArrayFieldGeometryDefSpatialReference
    {
        /// <summary>
        /// This has the same shape as FieldsFieldGeometryDefSpatialReference, but it is a separate
        /// type because it maps its own place in the XML.
        /// </summary>
        private string wKTField;

        private int wKIDField;

        /// <remarks/>
        public string WKT
        {
            get
            {
                return this.wKTField;
            }
            set
            {
                this.wKTField = value;
            }
        }

        /// <remarks/>
        public int WKID
        {
            get
            {
                return this.wKIDField;
            }
            set
            {
                this.wKIDField = value;
            }
        }
    }
}
