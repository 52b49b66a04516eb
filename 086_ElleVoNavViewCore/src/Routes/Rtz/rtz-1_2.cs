namespace ElleVo.NavViewCore.Routes.Rtz
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.cirm.org/RTZ/1/2")]
    [System.Xml.Serialization.XmlRootAttribute("route", Namespace = "http://www.cirm.org/RTZ/1/2", IsNullable = false)]
    public partial class Route
    {

        private RouteInfo routeInfoField;

        private Waypoints waypointsField;

        private Schedules schedulesField;

        private Extension[] extensionsField;

        private string versionField;

        /// <remarks/>
        public RouteInfo routeInfo
        {
            get
            {
                return this.routeInfoField;
            }
            set
            {
                this.routeInfoField = value;
            }
        }

        /// <remarks/>
        public Waypoints waypoints
        {
            get
            {
                return this.waypointsField;
            }
            set
            {
                this.waypointsField = value;
            }
        }

        /// <remarks/>
        public Schedules schedules
        {
            get
            {
                return this.schedulesField;
            }
            set
            {
                this.schedulesField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("extension", IsNullable = false)]
        public Extension[] extensions
        {
            get
            {
                return this.extensionsField;
            }
            set
            {
                this.extensionsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string version
        {
            get
            {
                return this.versionField;
            }
            set
            {
                this.versionField = value;
            }
        }


        public Route() {
            this.versionField = "1.2";
        }
        }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.cirm.org/RTZ/1/2")]
    public partial class RouteInfo
    {

        private Extension[] extensionsField;

        private string routeNameField;

        private string routeAuthorField;

        private string routeStatusField;

        private System.DateTime validityPeriodStartField;

        private bool validityPeriodStartFieldSpecified;

        private System.DateTime validityPeriodStopField;

        private bool validityPeriodStopFieldSpecified;

        private string vesselNameField;

        private string vesselMMSIField;

        private string vesselIMOField;

        private string vesselVoyageField;

        private string vesselDisplacementField;

        private string vesselCargoField;

        private decimal vesselGMField;

        private bool vesselGMFieldSpecified;

        private string optimizationMethodField;

        private string vesselMaxRollField;

        private decimal vesselMaxWaveField;

        private bool vesselMaxWaveFieldSpecified;

        private decimal vesselMaxWindField;

        private bool vesselMaxWindFieldSpecified;

        private decimal vesselSpeedMaxField;

        private bool vesselSpeedMaxFieldSpecified;

        private decimal vesselServiceMinField;

        private bool vesselServiceMinFieldSpecified;

        private decimal vesselServiceMaxField;

        private bool vesselServiceMaxFieldSpecified;

        private string routeChangesHistoryField;

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("extension", IsNullable = false)]
        public Extension[] extensions
        {
            get
            {
                return this.extensionsField;
            }
            set
            {
                this.extensionsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string routeName
        {
            get
            {
                return this.routeNameField;
            }
            set
            {
                this.routeNameField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string routeAuthor
        {
            get
            {
                return this.routeAuthorField;
            }
            set
            {
                this.routeAuthorField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string routeStatus
        {
            get
            {
                return this.routeStatusField;
            }
            set
            {
                this.routeStatusField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime validityPeriodStart
        {
            get
            {
                return this.validityPeriodStartField;
            }
            set
            {
                this.validityPeriodStartField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool validityPeriodStartSpecified
        {
            get
            {
                return this.validityPeriodStartFieldSpecified;
            }
            set
            {
                this.validityPeriodStartFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime validityPeriodStop
        {
            get
            {
                return this.validityPeriodStopField;
            }
            set
            {
                this.validityPeriodStopField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool validityPeriodStopSpecified
        {
            get
            {
                return this.validityPeriodStopFieldSpecified;
            }
            set
            {
                this.validityPeriodStopFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string vesselName
        {
            get
            {
                return this.vesselNameField;
            }
            set
            {
                this.vesselNameField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "nonNegativeInteger")]
        public string vesselMMSI
        {
            get
            {
                return this.vesselMMSIField;
            }
            set
            {
                this.vesselMMSIField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "nonNegativeInteger")]
        public string vesselIMO
        {
            get
            {
                return this.vesselIMOField;
            }
            set
            {
                this.vesselIMOField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string vesselVoyage
        {
            get
            {
                return this.vesselVoyageField;
            }
            set
            {
                this.vesselVoyageField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "nonNegativeInteger")]
        public string vesselDisplacement
        {
            get
            {
                return this.vesselDisplacementField;
            }
            set
            {
                this.vesselDisplacementField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "nonNegativeInteger")]
        public string vesselCargo
        {
            get
            {
                return this.vesselCargoField;
            }
            set
            {
                this.vesselCargoField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal vesselGM
        {
            get
            {
                return this.vesselGMField;
            }
            set
            {
                this.vesselGMField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool vesselGMSpecified
        {
            get
            {
                return this.vesselGMFieldSpecified;
            }
            set
            {
                this.vesselGMFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string optimizationMethod
        {
            get
            {
                return this.optimizationMethodField;
            }
            set
            {
                this.optimizationMethodField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "nonNegativeInteger")]
        public string vesselMaxRoll
        {
            get
            {
                return this.vesselMaxRollField;
            }
            set
            {
                this.vesselMaxRollField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal vesselMaxWave
        {
            get
            {
                return this.vesselMaxWaveField;
            }
            set
            {
                this.vesselMaxWaveField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool vesselMaxWaveSpecified
        {
            get
            {
                return this.vesselMaxWaveFieldSpecified;
            }
            set
            {
                this.vesselMaxWaveFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal vesselMaxWind
        {
            get
            {
                return this.vesselMaxWindField;
            }
            set
            {
                this.vesselMaxWindField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool vesselMaxWindSpecified
        {
            get
            {
                return this.vesselMaxWindFieldSpecified;
            }
            set
            {
                this.vesselMaxWindFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal vesselSpeedMax
        {
            get
            {
                return this.vesselSpeedMaxField;
            }
            set
            {
                this.vesselSpeedMaxField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool vesselSpeedMaxSpecified
        {
            get
            {
                return this.vesselSpeedMaxFieldSpecified;
            }
            set
            {
                this.vesselSpeedMaxFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal vesselServiceMin
        {
            get
            {
                return this.vesselServiceMinField;
            }
            set
            {
                this.vesselServiceMinField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool vesselServiceMinSpecified
        {
            get
            {
                return this.vesselServiceMinFieldSpecified;
            }
            set
            {
                this.vesselServiceMinFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal vesselServiceMax
        {
            get
            {
                return this.vesselServiceMaxField;
            }
            set
            {
                this.vesselServiceMaxField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool vesselServiceMaxSpecified
        {
            get
            {
                return this.vesselServiceMaxFieldSpecified;
            }
            set
            {
                this.vesselServiceMaxFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string routeChangesHistory
        {
            get
            {
                return this.routeChangesHistoryField;
            }
            set
            {
                this.routeChangesHistoryField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.cirm.org/RTZ/1/2")]
    public partial class Extension
    {

        private System.Xml.XmlElement[] anyField;

        private string manufacturerField;

        private string nameField;

        private string versionField;

        private System.Xml.XmlAttribute[] anyAttrField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any
        {
            get
            {
                return this.anyField;
            }
            set
            {
                this.anyField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string manufacturer
        {
            get
            {
                return this.manufacturerField;
            }
            set
            {
                this.manufacturerField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string name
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
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string version
        {
            get
            {
                return this.versionField;
            }
            set
            {
                this.versionField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr
        {
            get
            {
                return this.anyAttrField;
            }
            set
            {
                this.anyAttrField = value;
            }
        }
    }


}
