namespace ElleVo.NavViewCore.Routes.Rtz {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.cirm.org/RTZ/1/2")]
    public partial class ScheduleElement {
        
        private Extension[] extensionsField;
        
        private string waypointIdField;
        
        private System.DateTime etdField;
        
        private bool etdFieldSpecified;
        
        private string etdWindowBeforeField;
        
        private string etdWindowAfterField;
        
        private System.DateTime etaField;
        
        private bool etaFieldSpecified;
        
        private string etaWindowBeforeField;
        
        private string etaWindowAfterField;
        
        private string stayField;
        
        private decimal speedField;
        
        private bool speedFieldSpecified;
        
        private decimal speedWindowField;
        
        private bool speedWindowFieldSpecified;
        
        private decimal windSpeedField;
        
        private bool windSpeedFieldSpecified;
        
        private decimal windDirectionField;
        
        private bool windDirectionFieldSpecified;
        
        private decimal currentSpeedField;
        
        private bool currentSpeedFieldSpecified;
        
        private decimal currentDirectionField;
        
        private bool currentDirectionFieldSpecified;
        
        private decimal windLossField;
        
        private bool windLossFieldSpecified;
        
        private decimal waveLossField;
        
        private bool waveLossFieldSpecified;
        
        private decimal totalLossField;
        
        private bool totalLossFieldSpecified;
        
        private string rpmField;
        
        private string pitchField;
        
        private decimal fuelField;
        
        private bool fuelFieldSpecified;
        
        private decimal relFuelSaveField;
        
        private bool relFuelSaveFieldSpecified;
        
        private decimal absFuelSaveField;
        
        private bool absFuelSaveFieldSpecified;
        
        private string noteField;
        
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
        public string waypointId {
            get {
                return this.waypointIdField;
            }
            set {
                this.waypointIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime etd {
            get {
                return this.etdField;
            }
            set {
                this.etdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool etdSpecified {
            get {
                return this.etdFieldSpecified;
            }
            set {
                this.etdFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="duration")]
        public string etdWindowBefore {
            get {
                return this.etdWindowBeforeField;
            }
            set {
                this.etdWindowBeforeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="duration")]
        public string etdWindowAfter {
            get {
                return this.etdWindowAfterField;
            }
            set {
                this.etdWindowAfterField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime eta {
            get {
                return this.etaField;
            }
            set {
                this.etaField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool etaSpecified {
            get {
                return this.etaFieldSpecified;
            }
            set {
                this.etaFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="duration")]
        public string etaWindowBefore {
            get {
                return this.etaWindowBeforeField;
            }
            set {
                this.etaWindowBeforeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="duration")]
        public string etaWindowAfter {
            get {
                return this.etaWindowAfterField;
            }
            set {
                this.etaWindowAfterField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="duration")]
        public string stay {
            get {
                return this.stayField;
            }
            set {
                this.stayField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal speed {
            get {
                return this.speedField;
            }
            set {
                this.speedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool speedSpecified {
            get {
                return this.speedFieldSpecified;
            }
            set {
                this.speedFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal speedWindow {
            get {
                return this.speedWindowField;
            }
            set {
                this.speedWindowField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool speedWindowSpecified {
            get {
                return this.speedWindowFieldSpecified;
            }
            set {
                this.speedWindowFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal windSpeed {
            get {
                return this.windSpeedField;
            }
            set {
                this.windSpeedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool windSpeedSpecified {
            get {
                return this.windSpeedFieldSpecified;
            }
            set {
                this.windSpeedFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal windDirection {
            get {
                return this.windDirectionField;
            }
            set {
                this.windDirectionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool windDirectionSpecified {
            get {
                return this.windDirectionFieldSpecified;
            }
            set {
                this.windDirectionFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal currentSpeed {
            get {
                return this.currentSpeedField;
            }
            set {
                this.currentSpeedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool currentSpeedSpecified {
            get {
                return this.currentSpeedFieldSpecified;
            }
            set {
                this.currentSpeedFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal currentDirection {
            get {
                return this.currentDirectionField;
            }
            set {
                this.currentDirectionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool currentDirectionSpecified {
            get {
                return this.currentDirectionFieldSpecified;
            }
            set {
                this.currentDirectionFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal windLoss {
            get {
                return this.windLossField;
            }
            set {
                this.windLossField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool windLossSpecified {
            get {
                return this.windLossFieldSpecified;
            }
            set {
                this.windLossFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal waveLoss {
            get {
                return this.waveLossField;
            }
            set {
                this.waveLossField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool waveLossSpecified {
            get {
                return this.waveLossFieldSpecified;
            }
            set {
                this.waveLossFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal totalLoss {
            get {
                return this.totalLossField;
            }
            set {
                this.totalLossField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool totalLossSpecified {
            get {
                return this.totalLossFieldSpecified;
            }
            set {
                this.totalLossFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string rpm {
            get {
                return this.rpmField;
            }
            set {
                this.rpmField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
        public string pitch {
            get {
                return this.pitchField;
            }
            set {
                this.pitchField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal fuel {
            get {
                return this.fuelField;
            }
            set {
                this.fuelField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool fuelSpecified {
            get {
                return this.fuelFieldSpecified;
            }
            set {
                this.fuelFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal relFuelSave {
            get {
                return this.relFuelSaveField;
            }
            set {
                this.relFuelSaveField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool relFuelSaveSpecified {
            get {
                return this.relFuelSaveFieldSpecified;
            }
            set {
                this.relFuelSaveFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal absFuelSave {
            get {
                return this.absFuelSaveField;
            }
            set {
                this.absFuelSaveField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool absFuelSaveSpecified {
            get {
                return this.absFuelSaveFieldSpecified;
            }
            set {
                this.absFuelSaveFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Note {
            get {
                return this.noteField;
            }
            set {
                this.noteField = value;
            }
        }
    }
}
