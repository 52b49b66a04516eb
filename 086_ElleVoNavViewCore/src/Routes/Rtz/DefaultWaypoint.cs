namespace ElleVo.NavViewCore.Routes.Rtz {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cirm.org/RTZ/1/2")]
    public partial class DefaultWaypoint {
        
        private Leg legField;
        
        private Extension[] extensionsField;
        
        private decimal radiusField;
        
        private bool radiusFieldSpecified;
        
        /// <remarks/>
        public Leg leg {
            get {
                return this.legField;
            }
            set {
                this.legField = value;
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
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal radius {
            get {
                return this.radiusField;
            }
            set {
                this.radiusField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool radiusSpecified {
            get {
                return this.radiusFieldSpecified;
            }
            set {
                this.radiusFieldSpecified = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cirm.org/RTZ/1/2")]
    public partial class Waypoints {
        
        private DefaultWaypoint defaultWaypointField;
        
        private Waypoint[] waypointField;
        
        private Extension[] extensionsField;
        
        /// <remarks/>
        public DefaultWaypoint defaultWaypoint {
            get {
                return this.defaultWaypointField;
            }
            set {
                this.defaultWaypointField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("waypoint")]
        public Waypoint[] waypoint {
            get {
                return this.waypointField;
            }
            set {
                this.waypointField = value;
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
