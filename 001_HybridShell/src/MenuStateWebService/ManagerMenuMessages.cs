namespace HybridShell.MenuStateWebService {
    
    // The message wrappers, bodies and completed-event arguments of the ManagerMenuSoap contract
    // (ManagerMenuSoap.cs) in the form the service reference generator writes them.
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetMenuRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetMenu", Namespace="http://service.example/Anwendung", Order=0)]
        public GetMenuRequestBody Body;
        
        public GetMenuRequest() {
        }
        
        public GetMenuRequest(GetMenuRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetMenuResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetMenuResponse", Namespace="http://service.example/Anwendung", Order=0)]
        public GetMenuResponseBody Body;
        
        public GetMenuResponse() {
        }
        
        public GetMenuResponse(GetMenuResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetToolbarRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetToolbar", Namespace="http://service.example/Anwendung", Order=0)]
        public GetToolbarRequestBody Body;
        
        public GetToolbarRequest() {
        }
        
        public GetToolbarRequest(GetToolbarRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetToolbarResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetToolbarResponse", Namespace="http://service.example/Anwendung", Order=0)]
        public GetToolbarResponseBody Body;
        
        public GetToolbarResponse() {
        }
        
        public GetToolbarResponse(GetToolbarResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://service.example/Anwendung")]
    public partial class GetToolbarResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public ToolBarUserState GetToolbarResult;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public Renbevia.DataTypes.RenbeviaSession SESSIONDATA;
        
        public GetToolbarResponseBody() {
        }
        
        public GetToolbarResponseBody(ToolBarUserState GetToolbarResult, Renbevia.DataTypes.RenbeviaSession SESSIONDATA) {
            this.GetToolbarResult = GetToolbarResult;
            this.SESSIONDATA = SESSIONDATA;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetToolboxRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetToolbox", Namespace="http://service.example/Anwendung", Order=0)]
        public GetToolboxRequestBody Body;
        
        public GetToolboxRequest() {
        }
        
        public GetToolboxRequest(GetToolboxRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://service.example/Anwendung")]
    public partial class GetToolboxRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public Renbevia.DataTypes.RenbeviaSession SESSIONDATA;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string TOOLBOXID;
        
        public GetToolboxRequestBody() {
        }
        
        public GetToolboxRequestBody(Renbevia.DataTypes.RenbeviaSession SESSIONDATA, string TOOLBOXID) {
            this.SESSIONDATA = SESSIONDATA;
            this.TOOLBOXID = TOOLBOXID;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetToolboxResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetToolboxResponse", Namespace="http://service.example/Anwendung", Order=0)]
        public GetToolboxResponseBody Body;
        
        public GetToolboxResponse() {
        }
        
        public GetToolboxResponse(GetToolboxResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://service.example/Anwendung")]
    public partial class GetToolboxResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public Renbevia.DataTypes.ToolBoxUserState GetToolboxResult;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public Renbevia.DataTypes.RenbeviaSession SESSIONDATA;
        
        public GetToolboxResponseBody() {
        }
        
        public GetToolboxResponseBody(Renbevia.DataTypes.ToolBoxUserState GetToolboxResult, Renbevia.DataTypes.RenbeviaSession SESSIONDATA) {
            this.GetToolboxResult = GetToolboxResult;
            this.SESSIONDATA = SESSIONDATA;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class PutMenuRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="PutMenu", Namespace="http://service.example/Anwendung", Order=0)]
        public PutMenuRequestBody Body;
        
        public PutMenuRequest() {
        }
        
        public PutMenuRequest(PutMenuRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://service.example/Anwendung")]
    public partial class PutMenuRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public Renbevia.DataTypes.RenbeviaSession SESSIONDATA;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public Renbevia.DataTypes.MainMenuUserState MENU;
        
        public PutMenuRequestBody() {
        }
        
        public PutMenuRequestBody(Renbevia.DataTypes.RenbeviaSession SESSIONDATA, Renbevia.DataTypes.MainMenuUserState MENU) {
            this.SESSIONDATA = SESSIONDATA;
            this.MENU = MENU;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class PutMenuResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="PutMenuResponse", Namespace="http://service.example/Anwendung", Order=0)]
        public PutMenuResponseBody Body;
        
        public PutMenuResponse() {
        }
        
        public PutMenuResponse(PutMenuResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://service.example/Anwendung")]
    public partial class PutMenuResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public byte[] PutMenuResult;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public Renbevia.DataTypes.RenbeviaSession SESSIONDATA;
        
        public PutMenuResponseBody() {
        }
        
        public PutMenuResponseBody(byte[] PutMenuResult, Renbevia.DataTypes.RenbeviaSession SESSIONDATA) {
            this.PutMenuResult = PutMenuResult;
            this.SESSIONDATA = SESSIONDATA;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class PutToolbarRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="PutToolbar", Namespace="http://service.example/Anwendung", Order=0)]
        public PutToolbarRequestBody Body;
        
        public PutToolbarRequest() {
        }
        
        public PutToolbarRequest(PutToolbarRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://service.example/Anwendung")]
    public partial class PutToolbarRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public Renbevia.DataTypes.RenbeviaSession SESSIONDATA;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public ToolBarUserState TOOLBAR;
        
        public PutToolbarRequestBody() {
        }
        
        public PutToolbarRequestBody(Renbevia.DataTypes.RenbeviaSession SESSIONDATA, ToolBarUserState TOOLBAR) {
            this.SESSIONDATA = SESSIONDATA;
            this.TOOLBAR = TOOLBAR;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class PutToolbarResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="PutToolbarResponse", Namespace="http://service.example/Anwendung", Order=0)]
        public PutToolbarResponseBody Body;
        
        public PutToolbarResponse() {
        }
        
        public PutToolbarResponse(PutToolbarResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://service.example/Anwendung")]
    public partial class PutToolbarResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public byte[] PutToolbarResult;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public Renbevia.DataTypes.RenbeviaSession SESSIONDATA;
        
        public PutToolbarResponseBody() {
        }
        
        public PutToolbarResponseBody(byte[] PutToolbarResult, Renbevia.DataTypes.RenbeviaSession SESSIONDATA) {
            this.PutToolbarResult = PutToolbarResult;
            this.SESSIONDATA = SESSIONDATA;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class PutToolboxRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="PutToolbox", Namespace="http://service.example/Anwendung", Order=0)]
        public PutToolboxRequestBody Body;
        
        public PutToolboxRequest() {
        }
        
        public PutToolboxRequest(PutToolboxRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://service.example/Anwendung")]
    public partial class PutToolboxRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public Renbevia.DataTypes.RenbeviaSession SESSIONDATA;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public Renbevia.DataTypes.ToolBoxUserState TOOLBOX;
        
        public PutToolboxRequestBody() {
        }
        
        public PutToolboxRequestBody(Renbevia.DataTypes.RenbeviaSession SESSIONDATA, Renbevia.DataTypes.ToolBoxUserState TOOLBOX) {
            this.SESSIONDATA = SESSIONDATA;
            this.TOOLBOX = TOOLBOX;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class PutToolboxResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="PutToolboxResponse", Namespace="http://service.example/Anwendung", Order=0)]
        public PutToolboxResponseBody Body;
        
        public PutToolboxResponse() {
        }
        
        public PutToolboxResponse(PutToolboxResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://service.example/Anwendung")]
    public partial class PutToolboxResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public byte[] PutToolboxResult;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public Renbevia.DataTypes.RenbeviaSession SESSIONDATA;
        
        public PutToolboxResponseBody() {
        }
        
        public PutToolboxResponseBody(byte[] PutToolboxResult, Renbevia.DataTypes.RenbeviaSession SESSIONDATA) {
            this.PutToolboxResult = PutToolboxResult;
            this.SESSIONDATA = SESSIONDATA;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class GetMenuCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public GetMenuCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public Renbevia.DataTypes.RenbeviaSession SESSIONDATA {
            get {
                base.RaiseExceptionIfNecessary();
                return ((Renbevia.DataTypes.RenbeviaSession)(this.results[0]));
            }
        }
        
        public Renbevia.DataTypes.MainMenuUserState Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((Renbevia.DataTypes.MainMenuUserState)(this.results[1]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class GetToolbarCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public GetToolbarCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public Renbevia.DataTypes.RenbeviaSession SESSIONDATA {
            get {
                base.RaiseExceptionIfNecessary();
                return ((Renbevia.DataTypes.RenbeviaSession)(this.results[0]));
            }
        }
        
        public ToolBarUserState Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((ToolBarUserState)(this.results[1]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class GetToolboxCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public GetToolboxCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public Renbevia.DataTypes.RenbeviaSession SESSIONDATA {
            get {
                base.RaiseExceptionIfNecessary();
                return ((Renbevia.DataTypes.RenbeviaSession)(this.results[0]));
            }
        }
        
        public Renbevia.DataTypes.ToolBoxUserState Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((Renbevia.DataTypes.ToolBoxUserState)(this.results[1]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class PutMenuCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public PutMenuCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public Renbevia.DataTypes.RenbeviaSession SESSIONDATA {
            get {
                base.RaiseExceptionIfNecessary();
                return ((Renbevia.DataTypes.RenbeviaSession)(this.results[0]));
            }
        }
        
        public byte[] Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((byte[])(this.results[1]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class PutToolbarCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public PutToolbarCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public Renbevia.DataTypes.RenbeviaSession SESSIONDATA {
            get {
                base.RaiseExceptionIfNecessary();
                return ((Renbevia.DataTypes.RenbeviaSession)(this.results[0]));
            }
        }
        
        public byte[] Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((byte[])(this.results[1]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class PutToolboxCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public PutToolboxCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public Renbevia.DataTypes.RenbeviaSession SESSIONDATA {
            get {
                base.RaiseExceptionIfNecessary();
                return ((Renbevia.DataTypes.RenbeviaSession)(this.results[0]));
            }
        }
        
        public byte[] Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((byte[])(this.results[1]));
            }
        }
    }
}
