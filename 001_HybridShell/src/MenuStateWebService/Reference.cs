namespace HybridShell.MenuStateWebService {


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ToolBarUserState", Namespace="http://service.example/Anwendung")]
    public partial class ToolBarUserState : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string JIDField;
        
        private string PersistentIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long UserIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long IconSizeField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string JID {
            get {
                return this.JIDField;
            }
            set {
                if ((object.ReferenceEquals(this.JIDField, value) != true)) {
                    this.JIDField = value;
                    this.RaisePropertyChanged("JID");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string PersistentID {
            get {
                return this.PersistentIDField;
            }
            set {
                if ((object.ReferenceEquals(this.PersistentIDField, value) != true)) {
                    this.PersistentIDField = value;
                    this.RaisePropertyChanged("PersistentID");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long UserID {
            get {
                return this.UserIDField;
            }
            set {
                if ((this.UserIDField.Equals(value) != true)) {
                    this.UserIDField = value;
                    this.RaisePropertyChanged("UserID");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public long IconSize {
            get {
                return this.IconSizeField;
            }
            set {
                if ((this.IconSizeField.Equals(value) != true)) {
                    this.IconSizeField = value;
                    this.RaisePropertyChanged("IconSize");
                }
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
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://service.example/Anwendung")]
    public partial class GetMenuRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public Renbevia.DataTypes.RenbeviaSession SESSIONDATA;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string MENUID;
        
        public GetMenuRequestBody() {
        }
        
        public GetMenuRequestBody(Renbevia.DataTypes.RenbeviaSession SESSIONDATA, string MENUID) {
            this.SESSIONDATA = SESSIONDATA;
            this.MENUID = MENUID;
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://service.example/Anwendung")]
    public partial class GetMenuResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public Renbevia.DataTypes.MainMenuUserState GetMenuResult;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public Renbevia.DataTypes.RenbeviaSession SESSIONDATA;
        
        public GetMenuResponseBody() {
        }
        
        public GetMenuResponseBody(Renbevia.DataTypes.MainMenuUserState GetMenuResult, Renbevia.DataTypes.RenbeviaSession SESSIONDATA) {
            this.GetMenuResult = GetMenuResult;
            this.SESSIONDATA = SESSIONDATA;
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://service.example/Anwendung")]
    public partial class GetToolbarRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public Renbevia.DataTypes.RenbeviaSession SESSIONDATA;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string TOOLBARID;
        
        public GetToolbarRequestBody() {
        }
        
        public GetToolbarRequestBody(Renbevia.DataTypes.RenbeviaSession SESSIONDATA, string TOOLBARID) {
            this.SESSIONDATA = SESSIONDATA;
            this.TOOLBARID = TOOLBARID;
        }
    }
}
