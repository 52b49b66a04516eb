/*
 * Plain data classes shaped for System.Xml.Serialization.XmlSerializer that describe field and
 * index definitions. Each class keeps private backing fields behind public get/set properties that
 * hold no logic, and XmlSerializer maps each public property to a child element of the same name,
 * in declaration order. FieldsField carries an optional GeometryDef. Index field entries in
 * IndexesIndexFieldsFieldArrayField repeat the FieldsField layout with their own geometry class.
 * Boolean XSpecified properties marked XmlIgnore record whether the matching element was present
 * on read, and decide whether it is written.
 */
namespace ElleVo.Gis.FileGdb
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class IndexesIndex
    {
        
        /// <summary>
        /// Null until it is set or read from XML; XmlSerializer writes no element for a null
        /// string, so an unnamed index round-trips with no Name element.
        /// </summary>
        private string nameField;
        
        /// <summary>
        /// This flag has no Specified partner, so it is always written, and a missing element reads
        /// back as false; IsAscending behaves the same way.
        /// </summary>
        private bool isUniqueField;
        
        private bool isAscendingField;
        
        /// <summary>
        /// Left null when the XML has no Fields element, so code that reads Fields must allow for
        /// null.
        /// </summary>
        private IndexesIndexFields fieldsField;

        /// <remarks/>
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        /// <remarks/>
        public bool IsUnique
        {
            get
            {
                return this.isUniqueField;
            }
            set
            {
                this.isUniqueField = value;
            }
        }

        /// <remarks/>
        public bool IsAscending
        {
            get
            {
                return this.isAscendingField;
            }
            set
            {
                this.isAscendingField = value;
            }
        }

        /// <remarks/>
        public IndexesIndexFields Fields
        {
            get
            {
                return this.fieldsField;
            }
            set
            {
                this.fieldsField = value;
            }
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class FieldsField
    {

        /// <summary>
        /// Values are stored exactly as read, with no trimming or validation, so Name may be empty
        /// or hold any text.
        /// </summary>
        private string nameField;

        /// <summary>
        /// Type is free text rather than an enum, so an unfamiliar type name in the XML is kept
        /// instead of making deserialization fail.
        /// </summary>
        private string typeField;

        /// <summary>
        /// It has no Specified flag, so it is always written and defaults to false when the element
        /// is absent.
        /// </summary>
        private bool isNullableField;

        /// <summary>
        /// Length is a ushort here, so field lengths up to 65535 fit, as in the index field type
        /// below.
        /// </summary>
        private ushort lengthField;

        /// <summary>
        /// Precision is a byte, so XML values 0 to 255 load, while 300 or -1 makes XmlSerializer
        /// throw while reading.
        /// </summary>
        private byte precisionField;

        /// <summary>
        /// Scale has the same byte range, and nothing checks it against Precision: Scale 4 with
        /// Precision 2 is accepted.
        /// </summary>
        private byte scaleField;

        /// <summary>
        /// Written only while requiredFieldSpecified is true; reading a Required element makes the
        /// serializer set that flag to true.
        /// </summary>
        private bool requiredField;

        /// <summary>
        /// Defaults to false, so a FieldsField built in code writes no Required element, even after
        /// Required is set to true, until RequiredSpecified is set as well.
        /// </summary>
        private bool requiredFieldSpecified;

        /// <summary>
        /// Null when the XML has no GeometryDef element, and a null value writes none.
        /// </summary>
        private FieldsFieldGeometryDef geometryDefField;

        /// <summary>
        /// Editable follows the same Specified rule as Required.
        /// </summary>
        private bool editableField;

        /// <summary>
        /// Must be true for Editable to be written; it is set to true whenever an Editable element
        /// is read.
        /// </summary>
        private bool editableFieldSpecified;

        /// <summary>
        /// This and ModelName stay null, not empty, when their elements are missing.
        /// </summary>
        private string aliasNameField;

        private string modelNameField;

        /// <remarks/>
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        /// <remarks/>
        public string Type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        /// <remarks/>
        public bool IsNullable
        {
            get
            {
                return this.isNullableField;
            }
            set
            {
                this.isNullableField = value;
            }
        }

        /// <remarks/>
        public ushort Length
        {
            get
            {
                return this.lengthField;
            }
            set
            {
                this.lengthField = value;
            }
        }

        /// <remarks/>
        public byte Precision
        {
            get
            {
                return this.precisionField;
            }
            set
            {
                this.precisionField = value;
            }
        }

        /// <remarks/>
        public byte Scale
        {
            get
            {
                return this.scaleField;
            }
            set
            {
                this.scaleField = value;
            }
        }

        /// <remarks/>
        public bool Required
        {
            get
            {
                return this.requiredField;
            }
            set
            {
                this.requiredField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RequiredSpecified
        {
            // XmlIgnore keeps this flag out of the XML itself. The serializer still finds it
            // through the XSpecified naming rule, and reads and sets it.
            get
            {
                return this.requiredFieldSpecified;
            }
            set
            {
                this.requiredFieldSpecified = value;
            }
        }

        /// <remarks/>
        public FieldsFieldGeometryDef GeometryDef
        {
            get
            {
                return this.geometryDefField;
            }
            set
            {
                this.geometryDefField = value;
            }
        }

        /// <remarks/>
        public bool Editable
        {
            get
            {
                return this.editableField;
            }
            set
            {
                this.editableField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EditableSpecified
        {
            // Same pairing as RequiredSpecified, here for Editable.
            get
            {
                return this.editableFieldSpecified;
            }
            set
            {
                this.editableFieldSpecified = value;
            }
        }

        /// <remarks/>
        public string AliasName
        {
            get
            {
                return this.aliasNameField;
            }
            set
            {
                this.aliasNameField = value;
            }
        }

        /// <remarks/>
        public string ModelName
        {
            get
            {
                return this.modelNameField;
            }
            set
            {
                this.modelNameField = value;
            }
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class FieldsFieldGeometryDef
    {

        /// <summary>
        /// A byte, so an average point count above 255 in the XML fails deserialization instead of
        /// being clamped.
        /// </summary>
        private byte avgNumPointsField;

        /// <summary>
        /// The geometry kind is kept as text; this class does not map it to any geometry enum.
        /// </summary>
        private string geometryTypeField;

        /// <summary>
        /// HasM and HasZ have no Specified flag, so both are always written and read back as false
        /// when absent.
        /// </summary>
        private bool hasMField;

        private bool hasZField;

        /// <summary>
        /// Null when no SpatialReference element is present.
        /// </summary>
        private FieldsFieldGeometryDefSpatialReference spatialReferenceField;

        /// <summary>
        /// Decimal keeps the base-10 value of the XML text exactly, so 0.001 stays 0.001 instead of
        /// becoming the nearest binary double; a missing element gives 0.
        /// </summary>
        private decimal gridSize0Field;

        /// <remarks/>
        public byte AvgNumPoints
        {
            get
            {
                return this.avgNumPointsField;
            }
            set
            {
                this.avgNumPointsField = value;
            }
        }

        /// <remarks/>
        public string GeometryType
        {
            get
            {
                return this.geometryTypeField;
            }
            set
            {
                this.geometryTypeField = value;
            }
        }

        /// <remarks/>
        public bool HasM
        {
            get
            {
                return this.hasMField;
            }
            set
            {
                this.hasMField = value;
            }
        }

        /// <remarks/>
        public bool HasZ
        {
            get
            {
                return this.hasZField;
            }
            set
            {
                this.hasZField = value;
            }
        }

        /// <remarks/>
        public FieldsFieldGeometryDefSpatialReference SpatialReference
        {
            get
            {
                return this.spatialReferenceField;
            }
            set
            {
                this.spatialReferenceField = value;
            }
        }

        /// <remarks/>
        public decimal GridSize0
        {
            get
            {
                return this.gridSize0Field;
            }
            set
            {
                this.gridSize0Field = value;
            }
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class IndexesIndexFieldsFieldArrayField
    {
        
        /// <summary>
        /// Same element set as FieldsField, but its GeometryDef has a separate type, so a geometry
        /// definition object from one class cannot be assigned to the other.
        /// </summary>
        private string nameField;
        
        private string typeField;
        
        private bool isNullableField;
        
        /// <summary>
        /// Length is a ushort here, as in FieldsField, so index field lengths up to 65535 fit.
        /// </summary>
        private ushort lengthField;
        
        private byte precisionField;
        
        private byte scaleField;
        
        /// <summary>
        /// Unlike FieldsField there is no RequiredSpecified here. Required is therefore always
        /// written, as false when unset, and a missing element reads back as false.
        /// </summary>
        private bool requiredField;
        
        /// <summary>
        /// Null when the entry has no GeometryDef element, and a null value writes none.
        /// </summary>
        private IndexesIndexFieldsFieldArrayFieldGeometryDef geometryDefField;
        
        private bool editableField;
        
        /// <summary>
        /// Editable is written only while this flag is true; the serializer sets it when it reads
        /// an Editable element.
        /// </summary>
        private bool editableFieldSpecified;
        
        private string aliasNameField;
        
        private string modelNameField;

        /// <remarks/>
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        /// <remarks/>
        public string Type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        /// <remarks/>
        public bool IsNullable
        {
            get
            {
                return this.isNullableField;
            }
            set
            {
                this.isNullableField = value;
            }
        }

        /// <remarks/>
        public ushort Length
        {
            get
            {
                return this.lengthField;
            }
            set
            {
                this.lengthField = value;
            }
        }

        /// <remarks/>
        public byte Precision
        {
            get
            {
                return this.precisionField;
            }
            set
            {
                this.precisionField = value;
            }
        }

        /// <remarks/>
        public byte Scale
        {
            get
            {
                return this.scaleField;
            }
            set
            {
                this.scaleField = value;
            }
        }

        /// <remarks/>
        public bool Required
        {
            get
            {
                return this.requiredField;
            }
            set
            {
                this.requiredField = value;
            }
        }

        /// <remarks/>
        public IndexesIndexFieldsFieldArrayFieldGeometryDef GeometryDef
        {
            get
            {
                return this.geometryDefField;
            }
            set
            {
                this.geometryDefField = value;
            }
        }

        /// <remarks/>
        public bool Editable
        {
            get
            {
                return this.editableField;
            }
            set
            {
                this.editableField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EditableSpecified
        {
            get
            {
                return this.editableFieldSpecified;
            }
            set
            {
                this.editableFieldSpecified = value;
            }
        }

        /// <remarks/>
        public string AliasName
        {
            get
            {
                return this.aliasNameField;
            }
            set
            {
                this.aliasNameField = value;
            }
        }

        /// <remarks/>
        public string ModelName
        {
            get
            {
                return this.modelNameField;
            }
            set
            {
                this.modelNameField = value;
            }
        }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class IndexesIndexFieldsFieldArrayFieldGeometryDef
    {
        
        /// <summary>
        /// The members match FieldsFieldGeometryDef, including the byte range for the average point
        /// count. The two classes share no base type, so code that handles both must treat them
        /// separately.
        /// </summary>
        private byte avgNumPointsField;
        
        private string geometryTypeField;
        
        private bool hasMField;
        
        private bool hasZField;
        
        /// <summary>
        /// Null when no SpatialReference element is present.
        /// </summary>
        private IndexesIndexFieldsFieldArrayFieldGeometryDefSpatialReference spatialReferenceField;
        
        /// <summary>
        /// Decimal keeps the grid size exact as written in the XML; an absent element gives 0.
        /// </summary>
        private decimal gridSize0Field;

        /// <remarks/>
        public byte AvgNumPoints
        {
            get
            {
                return this.avgNumPointsField;
            }
            set
            {
                this.avgNumPointsField = value;
            }
        }

        /// <remarks/>
        public string GeometryType
        {
            get
            {
                return this.geometryTypeField;
            }
            set
            {
                this.geometryTypeField = value;
            }
        }

        /// <remarks/>
        public bool HasM
        {
            get
            {
                return this.hasMField;
            }
            set
            {
                this.hasMField = value;
            }
        }

        /// <remarks/>
        public bool HasZ
        {
            get
            {
                return this.hasZField;
            }
            set
            {
                this.hasZField = value;
            }
        }

        /// <remarks/>
        public IndexesIndexFieldsFieldArrayFieldGeometryDefSpatialReference SpatialReference
        {
            get
            {
                return this.spatialReferenceField;
            }
            set
            {
                this.spatialReferenceField = value;
            }
        }

        /// <remarks/>
        public decimal GridSize0
        {
            get
            {
                return this.gridSize0Field;
            }
            set
            {
                this.gridSize0Field = value;
            }
        }
    }
}
