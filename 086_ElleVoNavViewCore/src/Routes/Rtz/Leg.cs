namespace ElleVo.NavViewCore.Routes.Rtz {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cirm.org/RTZ/1/2")]
    public partial class Leg {
        
        private Extension[] extensionsField;
        
        private decimal starboardXTDField;
        
        private bool starboardXTDFieldSpecified;
        
        private decimal portsideXTDField;
        
        private bool portsideXTDFieldSpecified;
        
        private decimal safetyContourField;
        
        private bool safetyContourFieldSpecified;
        
        private decimal safetyDepthField;
        
        private bool safetyDepthFieldSpecified;
        
        private GeometryType geometryTypeField;
        
        private bool geometryTypeFieldSpecified;
        
        private decimal speedMinField;
        
        private bool speedMinFieldSpecified;
        
        private decimal speedMaxField;
        
        private bool speedMaxFieldSpecified;
        
        private decimal draughtForwardField;
        
        private bool draughtForwardFieldSpecified;
        
        private decimal draughtAftField;
        
        private bool draughtAftFieldSpecified;
        
        private decimal staticUKCField;
        
        private bool staticUKCFieldSpecified;
        
        private decimal dynamicUKCField;
        
        private bool dynamicUKCFieldSpecified;
        
        private decimal mastheadField;
        
        private bool mastheadFieldSpecified;
        
        private string legReportField;
        
        private string legInfoField;
        
        private string legNote1Field;
        
        private string legNote2Field;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("extension", IsNullable=false)]
        public Extension[] extensions {
            get {
                return this.extensionsField;
            }
            set {
                this.extensionsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal starboardXTD {
            get {
                return this.starboardXTDField;
            }
            set {
                this.starboardXTDField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool starboardXTDSpecified {
            get {
                return this.starboardXTDFieldSpecified;
            }
            set {
                this.starboardXTDFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal portsideXTD {
            get {
                return this.portsideXTDField;
            }
            set {
                this.portsideXTDField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool portsideXTDSpecified {
            get {
                return this.portsideXTDFieldSpecified;
            }
            set {
                this.portsideXTDFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal safetyContour {
            get {
                return this.safetyContourField;
            }
            set {
                this.safetyContourField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool safetyContourSpecified {
            get {
                return this.safetyContourFieldSpecified;
            }
            set {
                this.safetyContourFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal safetyDepth {
            get {
                return this.safetyDepthField;
            }
            set {
                this.safetyDepthField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool safetyDepthSpecified {
            get {
                return this.safetyDepthFieldSpecified;
            }
            set {
                this.safetyDepthFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public GeometryType geometryType {
            get {
                return this.geometryTypeField;
            }
            set {
                this.geometryTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool geometryTypeSpecified {
            get {
                return this.geometryTypeFieldSpecified;
            }
            set {
                this.geometryTypeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal speedMin {
            get {
                return this.speedMinField;
            }
            set {
                this.speedMinField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool speedMinSpecified {
            get {
                return this.speedMinFieldSpecified;
            }
            set {
                this.speedMinFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal speedMax {
            get {
                return this.speedMaxField;
            }
            set {
                this.speedMaxField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool speedMaxSpecified {
            get {
                return this.speedMaxFieldSpecified;
            }
            set {
                this.speedMaxFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal draughtForward {
            get {
                return this.draughtForwardField;
            }
            set {
                this.draughtForwardField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool draughtForwardSpecified {
            get {
                return this.draughtForwardFieldSpecified;
            }
            set {
                this.draughtForwardFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal draughtAft {
            get {
                return this.draughtAftField;
            }
            set {
                this.draughtAftField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool draughtAftSpecified {
            get {
                return this.draughtAftFieldSpecified;
            }
            set {
                this.draughtAftFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal staticUKC {
            get {
                return this.staticUKCField;
            }
            set {
                this.staticUKCField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool staticUKCSpecified {
            get {
                return this.staticUKCFieldSpecified;
            }
            set {
                this.staticUKCFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal dynamicUKC {
            get {
                return this.dynamicUKCField;
            }
            set {
                this.dynamicUKCField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool dynamicUKCSpecified {
            get {
                return this.dynamicUKCFieldSpecified;
            }
            set {
                this.dynamicUKCFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal masthead {
            get {
                return this.mastheadField;
            }
            set {
                this.mastheadField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool mastheadSpecified {
            get {
                return this.mastheadFieldSpecified;
            }
            set {
                this.mastheadFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string legReport {
            get {
                return this.legReportField;
            }
            set {
                this.legReportField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string legInfo {
            get {
                return this.legInfoField;
            }
            set {
                this.legInfoField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string legNote1 {
            get {
                return this.legNote1Field;
            }
            set {
                this.legNote1Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string legNote2 {
            get {
                return this.legNote2Field;
            }
            set {
                this.legNote2Field = value;
            }
        }
    }
}
