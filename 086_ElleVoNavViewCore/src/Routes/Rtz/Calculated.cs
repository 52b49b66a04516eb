namespace ElleVo.NavViewCore.Routes.Rtz {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cirm.org/RTZ/1/2")]
    public partial class Calculated {
        
        private ScheduleElement[] scheduleElementField;
        
        private Extension[] extensionsField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("scheduleElement")]
        public ScheduleElement[] scheduleElement {
            get {
                return this.scheduleElementField;
            }
            set {
                this.scheduleElementField = value;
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
    }
}
