namespace HybridShell.RenbeviaStartWebService {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1064.2")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://service.example/Anwendung")]
    public partial class ContainerBase : object, System.ComponentModel.INotifyPropertyChanged {
        
        private long eRCField;
        
        private bool eRCFieldSpecified;
        
        private string eRXField;
        
        private string eRCTYPEField;
        
        private long eRCIDENTField;
        
        private bool eRCIDENTFieldSpecified;
        
        private string pARAMField;
        
        private PairOfCONTENTKeyString[] cONTENTField;
        
        private PairOfMETADATAKeyString[] mETADATAField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long ERC {
            get {
                return this.eRCField;
            }
            set {
                this.eRCField = value;
                this.RaisePropertyChanged("ERC");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ERCSpecified {
            get {
                return this.eRCFieldSpecified;
            }
            set {
                this.eRCFieldSpecified = value;
                this.RaisePropertyChanged("ERCSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string ERX {
            get {
                return this.eRXField;
            }
            set {
                this.eRXField = value;
                this.RaisePropertyChanged("ERX");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string ERCTYPE {
            get {
                return this.eRCTYPEField;
            }
            set {
                this.eRCTYPEField = value;
                this.RaisePropertyChanged("ERCTYPE");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public long ERCIDENT {
            get {
                return this.eRCIDENTField;
            }
            set {
                this.eRCIDENTField = value;
                this.RaisePropertyChanged("ERCIDENT");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ERCIDENTSpecified {
            get {
                return this.eRCIDENTFieldSpecified;
            }
            set {
                this.eRCIDENTFieldSpecified = value;
                this.RaisePropertyChanged("ERCIDENTSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string PARAM {
            get {
                return this.pARAMField;
            }
            set {
                this.pARAMField = value;
                this.RaisePropertyChanged("PARAM");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Order=5)]
        [System.Xml.Serialization.XmlArrayItemAttribute("CONTENTItem")]
        public PairOfCONTENTKeyString[] CONTENT {
            get {
                return this.cONTENTField;
            }
            set {
                this.cONTENTField = value;
                this.RaisePropertyChanged("CONTENT");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Order=6)]
        [System.Xml.Serialization.XmlArrayItemAttribute("METADATAItem")]
        public PairOfMETADATAKeyString[] METADATA {
            get {
                return this.mETADATAField;
            }
            set {
                this.mETADATAField = value;
                this.RaisePropertyChanged("METADATA");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class RenbeviaStartSoapClient : System.ServiceModel.ClientBase<RenbeviaStartSoap>, RenbeviaStartSoap {
        
        public RenbeviaStartSoapClient() {
        }
        
        public RenbeviaStartSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        public ContainerBase ChkWebServiceCall(string JID) {
            return base.Channel.ChkWebServiceCall(JID);
        }
        
        public System.Threading.Tasks.Task<ContainerBase> ChkWebServiceCallAsync(string JID) {
            return base.Channel.ChkWebServiceCallAsync(JID);
        }
    }
}
