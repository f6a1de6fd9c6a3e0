namespace WebServices.Zenlelio {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.zenlelio.de/iprofiler/2007/response/mdrm")]
    public enum Sides {
        
        RIGHT,
        
        LEFT,
        
        UNDEFINED,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="ipr")]
    public enum enumDataType {
        
        All,
        
        WF,
        
        ToPo,
        
        WF_ToPo,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="ipr")]
    public partial class MeasurementListRequestMessage {
        
        private string patientIDField;
        
        public string PatientID {
            get {
                return this.patientIDField;
            }
            set {
                this.patientIDField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="ipr")]
    public partial class MeasurementLastestPatientMessage {
        
        private string patientIDField;
        
        public string PatientID {
            get {
                return this.patientIDField;
            }
            set {
                this.patientIDField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="ipr")]
    public partial class MeasurementListResponseMessage {
        
        private string[] measurementIDsField;
        
        public string[] MeasurementIDs {
            get {
                return this.measurementIDsField;
            }
            set {
                this.measurementIDsField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="ipr")]
    public partial class MeasurementDataRequestMessage {
        
        private string measurementIDField;
        
        private enumDataType dataTypeField;
        
        public string MeasurementID {
            get {
                return this.measurementIDField;
            }
            set {
                this.measurementIDField = value;
            }
        }
        
        public enumDataType DataType {
            get {
                return this.dataTypeField;
            }
            set {
                this.dataTypeField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="ipr")]
    public partial class MeasurementLastestDataMessage {
        
        private string patientIDField;
        
        private Sides sideField;
        
        private enumDataType dataTypeField;
        
        public string PatientID {
            get {
                return this.patientIDField;
            }
            set {
                this.patientIDField = value;
            }
        }
        
        public Sides Side {
            get {
                return this.sideField;
            }
            set {
                this.sideField = value;
            }
        }
        
        public enumDataType DataType {
            get {
                return this.dataTypeField;
            }
            set {
                this.dataTypeField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.zenlelio.de/iprofiler/2007/response/mdrm")]
    public partial class MeasurementDataResponseMessage {
        
        private string measurementIDField;
        
        private Sides sideField;
        
        private string wFDataField;
        
        private string toPoDataField;
        
        public string MeasurementID {
            get {
                return this.measurementIDField;
            }
            set {
                this.measurementIDField = value;
            }
        }
        
        public Sides Side {
            get {
                return this.sideField;
            }
            set {
                this.sideField = value;
            }
        }
        
        public string WFData {
            get {
                return this.wFDataField;
            }
            set {
                this.wFDataField = value;
            }
        }
        
        public string ToPoData {
            get {
                return this.toPoDataField;
            }
            set {
                this.toPoDataField = value;
            }
        }
    }
}
