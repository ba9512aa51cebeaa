namespace XmlFiles {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class DATA {
        
        private string aPPLICATIONNAMEField;
        
        private DATASKETCH[] pAGESField;
        
        /// <remarks/>
        public string APPLICATIONNAME {
            get {
                return this.aPPLICATIONNAMEField;
            }
            set {
                this.aPPLICATIONNAMEField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("SKETCH", IsNullable=false)]
        public DATASKETCH[] PAGES {
            get {
                return this.pAGESField;
            }
            set {
                this.pAGESField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DATASKETCH {
        
        private decimal tOTALSIZEField;
        
        private string tOTALSIZEUOMField;
        
        private string sKETCHDATAField;

        private string iMAGEDATAField;
        
        private DATASKETCHAREA[] aREASField;
        
        /// <remarks/>
        public decimal TOTALSIZE {
            get {
                return this.tOTALSIZEField;
            }
            set {
                this.tOTALSIZEField = value;
            }
        }
        
        /// <remarks/>
        public string TOTALSIZEUOM {
            get {
                return this.tOTALSIZEUOMField;
            }
            set {
                this.tOTALSIZEUOMField = value;
            }
        }
        
        /// <remarks/>
        public string SKETCHDATA {
            get {
                return this.sKETCHDATAField;
            }
            set {
                this.sKETCHDATAField = value;
            }
        }

        /// <remarks/>
        public string IMAGEDATA {
            get {
                return this.iMAGEDATAField;
            }
            set {
                this.iMAGEDATAField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("AREA", IsNullable=false)]
        public DATASKETCHAREA[] AREAS {
            get {
                return this.aREASField;
            }
            set {
                this.aREASField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DATASKETCHAREA {
        
        private string nAMEField;
        
        private decimal sIZEField;
        
        private string sIZEUOMField;
        
        private decimal pERIMETERField;
        
        private string pERIMETERUOMField;
        
        private decimal mULTIPLIERField;
        
        private string iSLIVINGAREAField;
        
        /// <remarks/>
        public string NAME {
            get {
                return this.nAMEField;
            }
            set {
                this.nAMEField = value;
            }
        }
        
        /// <remarks/>
        public decimal SIZE {
            get {
                return this.sIZEField;
            }
            set {
                this.sIZEField = value;
            }
        }
        
        /// <remarks/>
        public string SIZEUOM {
            get {
                return this.sIZEUOMField;
            }
            set {
                this.sIZEUOMField = value;
            }
        }
        
        /// <remarks/>
        public decimal PERIMETER {
            get {
                return this.pERIMETERField;
            }
            set {
                this.pERIMETERField = value;
            }
        }
        
        /// <remarks/>
        public string PERIMETERUOM {
            get {
                return this.pERIMETERUOMField;
            }
            set {
                this.pERIMETERUOMField = value;
            }
        }
        
        /// <remarks/>
        public decimal MULTIPLIER {
            get {
                return this.mULTIPLIERField;
            }
            set {
                this.mULTIPLIERField = value;
            }
        }
        
        /// <remarks/>
        public string ISLIVINGAREA {
            get {
                return this.iSLIVINGAREAField;
            }
            set {
                this.iSLIVINGAREAField = value;
            }
        }
    }
}
