namespace ElleVo.NavViewCore.Routes.Rtz {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cirm.org/RTZ/1/2")]
    public partial class Schedule {
        
        private Manual manualField;
        
        private Calculated calculatedField;
        
        private Extension[] extensionsField;
        
        private string idField;
        
        private string nameField;
        
        /// <remarks/>
        public Manual manual {
            get {
                return this.manualField;
            }
            set {
                this.manualField = value;
            }
        }
        
        /// <remarks/>
        public Calculated calculated {
            get {
                return this.calculatedField;
            }
            set {
                this.calculatedField = value;
            }
        }
        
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
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
    }
}
