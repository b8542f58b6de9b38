namespace HybridShell.MenuStateWebService {
    using System.Diagnostics;
    using System.ServiceModel;
    using System.Xml.Serialization;
    using Renbevia.DataTypes;
    using Renbevia.Connection;
    using System;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    public class ManagerMenuSoapClient : System.ServiceModel.ClientBase<ManagerMenuSoap>, ManagerMenuSoap {
        
        private BeginOperationDelegate onBeginGetMenuDelegate;
        
        private EndOperationDelegate onEndGetMenuDelegate;
        
        private System.Threading.SendOrPostCallback onGetMenuCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetToolbarDelegate;
        
        private EndOperationDelegate onEndGetToolbarDelegate;
        
        private System.Threading.SendOrPostCallback onGetToolbarCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetToolboxDelegate;
        
        private EndOperationDelegate onEndGetToolboxDelegate;
        
        private System.Threading.SendOrPostCallback onGetToolboxCompletedDelegate;
        
        private BeginOperationDelegate onBeginPutMenuDelegate;
        
        private EndOperationDelegate onEndPutMenuDelegate;
        
        private System.Threading.SendOrPostCallback onPutMenuCompletedDelegate;
        
        private BeginOperationDelegate onBeginPutToolbarDelegate;
        
        private EndOperationDelegate onEndPutToolbarDelegate;
        
        private System.Threading.SendOrPostCallback onPutToolbarCompletedDelegate;
        
        private BeginOperationDelegate onBeginPutToolboxDelegate;
        
        private EndOperationDelegate onEndPutToolboxDelegate;
        
        private System.Threading.SendOrPostCallback onPutToolboxCompletedDelegate;
        
        /// <remarks/>
        public event System.EventHandler<GetMenuCompletedEventArgs> GetMenuCompleted;
        
        /// <remarks/>
        public event System.EventHandler<GetToolbarCompletedEventArgs> GetToolbarCompleted;
        
        /// <remarks/>
        public event System.EventHandler<GetToolboxCompletedEventArgs> GetToolboxCompleted;
        
        /// <remarks/>
        public event System.EventHandler<PutMenuCompletedEventArgs> PutMenuCompleted;
        
        /// <remarks/>
        public event System.EventHandler<PutToolbarCompletedEventArgs> PutToolbarCompleted;
        
        /// <remarks/>
        public event System.EventHandler<PutToolboxCompletedEventArgs> PutToolboxCompleted;
        
        /// <remarks/>
        public ManagerMenuSoapClient() {
        }
        
        /// <remarks/>
        public ManagerMenuSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetMenuResponse ManagerMenuSoap.GetMenu(GetMenuRequest request) {
            return base.Channel.GetMenu(request);
        }
        
        /// <remarks/>
        public Renbevia.DataTypes.MainMenuUserState GetMenu(ref Renbevia.DataTypes.RenbeviaSession SESSIONDATA, string MENUID) {
            GetMenuRequest inValue = new GetMenuRequest();
            inValue.Body = new GetMenuRequestBody();
            inValue.Body.SESSIONDATA = SESSIONDATA;
            inValue.Body.MENUID = MENUID;
            GetMenuResponse retVal = ((ManagerMenuSoap)(this)).GetMenu(inValue);
            SESSIONDATA = retVal.Body.SESSIONDATA;
            return retVal.Body.GetMenuResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ManagerMenuSoap.BeginGetMenu(GetMenuRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetMenu(request, callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetMenu(Renbevia.DataTypes.RenbeviaSession SESSIONDATA, string MENUID, System.AsyncCallback callback, object asyncState) {
            GetMenuRequest inValue = new GetMenuRequest();
            inValue.Body = new GetMenuRequestBody();
            inValue.Body.SESSIONDATA = SESSIONDATA;
            inValue.Body.MENUID = MENUID;
            return ((ManagerMenuSoap)(this)).BeginGetMenu(inValue, callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetMenuResponse ManagerMenuSoap.EndGetMenu(System.IAsyncResult result) {
            return base.Channel.EndGetMenu(result);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Renbevia.DataTypes.MainMenuUserState EndGetMenu(System.IAsyncResult result, out Renbevia.DataTypes.RenbeviaSession SESSIONDATA) {
            GetMenuResponse retVal = ((ManagerMenuSoap)(this)).EndGetMenu(result);
            SESSIONDATA = retVal.Body.SESSIONDATA;
            return retVal.Body.GetMenuResult;
        }
        
        private System.IAsyncResult OnBeginGetMenu(object[] inValues, System.AsyncCallback callback, object asyncState) {
            Renbevia.DataTypes.RenbeviaSession SESSIONDATA = ((Renbevia.DataTypes.RenbeviaSession)(inValues[0]));
            string MENUID = ((string)(inValues[1]));
            return this.BeginGetMenu(SESSIONDATA, MENUID, callback, asyncState);
        }
        
        private object[] OnEndGetMenu(System.IAsyncResult result) {
            Renbevia.DataTypes.RenbeviaSession SESSIONDATA = this.GetDefaultValueForInitialization<Renbevia.DataTypes.RenbeviaSession>();
            Renbevia.DataTypes.MainMenuUserState retVal = this.EndGetMenu(result, out SESSIONDATA);
            return new object[] {
                    SESSIONDATA,
                    retVal};
        }
        
        private void OnGetMenuCompleted(object state) {
            if ((this.GetMenuCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetMenuCompleted(this, new GetMenuCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void GetMenuAsync(Renbevia.DataTypes.RenbeviaSession SESSIONDATA, string MENUID) {
            this.GetMenuAsync(SESSIONDATA, MENUID, null);
        }
        
        /// <remarks/>
        public void GetMenuAsync(Renbevia.DataTypes.RenbeviaSession SESSIONDATA, string MENUID, object userState) {
            if ((this.onBeginGetMenuDelegate == null)) {
                this.onBeginGetMenuDelegate = new BeginOperationDelegate(this.OnBeginGetMenu);
            }
            if ((this.onEndGetMenuDelegate == null)) {
                this.onEndGetMenuDelegate = new EndOperationDelegate(this.OnEndGetMenu);
            }
            if ((this.onGetMenuCompletedDelegate == null)) {
                this.onGetMenuCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetMenuCompleted);
            }
            base.InvokeAsync(this.onBeginGetMenuDelegate, new object[] {
                        SESSIONDATA,
                        MENUID}, this.onEndGetMenuDelegate, this.onGetMenuCompletedDelegate, userState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetToolbarResponse ManagerMenuSoap.GetToolbar(GetToolbarRequest request) {
            return base.Channel.GetToolbar(request);
        }
        
        /// <remarks/>
        public ToolBarUserState GetToolbar(ref Renbevia.DataTypes.RenbeviaSession SESSIONDATA, string TOOLBARID) {
            GetToolbarRequest inValue = new GetToolbarRequest();
            inValue.Body = new GetToolbarRequestBody();
            inValue.Body.SESSIONDATA = SESSIONDATA;
            inValue.Body.TOOLBARID = TOOLBARID;
            GetToolbarResponse retVal = ((ManagerMenuSoap)(this)).GetToolbar(inValue);
            SESSIONDATA = retVal.Body.SESSIONDATA;
            return retVal.Body.GetToolbarResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ManagerMenuSoap.BeginGetToolbar(GetToolbarRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetToolbar(request, callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetToolbar(Renbevia.DataTypes.RenbeviaSession SESSIONDATA, string TOOLBARID, System.AsyncCallback callback, object asyncState) {
            GetToolbarRequest inValue = new GetToolbarRequest();
            inValue.Body = new GetToolbarRequestBody();
            inValue.Body.SESSIONDATA = SESSIONDATA;
            inValue.Body.TOOLBARID = TOOLBARID;
            return ((ManagerMenuSoap)(this)).BeginGetToolbar(inValue, callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetToolbarResponse ManagerMenuSoap.EndGetToolbar(System.IAsyncResult result) {
            return base.Channel.EndGetToolbar(result);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public ToolBarUserState EndGetToolbar(System.IAsyncResult result, out Renbevia.DataTypes.RenbeviaSession SESSIONDATA) {
            GetToolbarResponse retVal = ((ManagerMenuSoap)(this)).EndGetToolbar(result);
            SESSIONDATA = retVal.Body.SESSIONDATA;
            return retVal.Body.GetToolbarResult;
        }
        
        private System.IAsyncResult OnBeginGetToolbar(object[] inValues, System.AsyncCallback callback, object asyncState) {
            Renbevia.DataTypes.RenbeviaSession SESSIONDATA = ((Renbevia.DataTypes.RenbeviaSession)(inValues[0]));
            string TOOLBARID = ((string)(inValues[1]));
            return this.BeginGetToolbar(SESSIONDATA, TOOLBARID, callback, asyncState);
        }
        
        private object[] OnEndGetToolbar(System.IAsyncResult result) {
            Renbevia.DataTypes.RenbeviaSession SESSIONDATA = this.GetDefaultValueForInitialization<Renbevia.DataTypes.RenbeviaSession>();
            ToolBarUserState retVal = this.EndGetToolbar(result, out SESSIONDATA);
            return new object[] {
                    SESSIONDATA,
                    retVal};
        }
        
        private void OnGetToolbarCompleted(object state) {
            if ((this.GetToolbarCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetToolbarCompleted(this, new GetToolbarCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void GetToolbarAsync(Renbevia.DataTypes.RenbeviaSession SESSIONDATA, string TOOLBARID) {
            this.GetToolbarAsync(SESSIONDATA, TOOLBARID, null);
        }
        
        /// <remarks/>
        public void GetToolbarAsync(Renbevia.DataTypes.RenbeviaSession SESSIONDATA, string TOOLBARID, object userState) {
            if ((this.onBeginGetToolbarDelegate == null)) {
                this.onBeginGetToolbarDelegate = new BeginOperationDelegate(this.OnBeginGetToolbar);
            }
            if ((this.onEndGetToolbarDelegate == null)) {
                this.onEndGetToolbarDelegate = new EndOperationDelegate(this.OnEndGetToolbar);
            }
            if ((this.onGetToolbarCompletedDelegate == null)) {
                this.onGetToolbarCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetToolbarCompleted);
            }
            base.InvokeAsync(this.onBeginGetToolbarDelegate, new object[] {
                        SESSIONDATA,
                        TOOLBARID}, this.onEndGetToolbarDelegate, this.onGetToolbarCompletedDelegate, userState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetToolboxResponse ManagerMenuSoap.GetToolbox(GetToolboxRequest request) {
            return base.Channel.GetToolbox(request);
        }
        
        /// <remarks/>
        public Renbevia.DataTypes.ToolBoxUserState GetToolbox(ref Renbevia.DataTypes.RenbeviaSession SESSIONDATA, string TOOLBOXID) {
            GetToolboxRequest inValue = new GetToolboxRequest();
            inValue.Body = new GetToolboxRequestBody();
            inValue.Body.SESSIONDATA = SESSIONDATA;
            inValue.Body.TOOLBOXID = TOOLBOXID;
            GetToolboxResponse retVal = ((ManagerMenuSoap)(this)).GetToolbox(inValue);
            SESSIONDATA = retVal.Body.SESSIONDATA;
            return retVal.Body.GetToolboxResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ManagerMenuSoap.BeginGetToolbox(GetToolboxRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetToolbox(request, callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetToolbox(Renbevia.DataTypes.RenbeviaSession SESSIONDATA, string TOOLBOXID, System.AsyncCallback callback, object asyncState) {
            GetToolboxRequest inValue = new GetToolboxRequest();
            inValue.Body = new GetToolboxRequestBody();
            inValue.Body.SESSIONDATA = SESSIONDATA;
            inValue.Body.TOOLBOXID = TOOLBOXID;
            return ((ManagerMenuSoap)(this)).BeginGetToolbox(inValue, callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetToolboxResponse ManagerMenuSoap.EndGetToolbox(System.IAsyncResult result) {
            return base.Channel.EndGetToolbox(result);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Renbevia.DataTypes.ToolBoxUserState EndGetToolbox(System.IAsyncResult result, out Renbevia.DataTypes.RenbeviaSession SESSIONDATA) {
            GetToolboxResponse retVal = ((ManagerMenuSoap)(this)).EndGetToolbox(result);
            SESSIONDATA = retVal.Body.SESSIONDATA;
            return retVal.Body.GetToolboxResult;
        }
        
        private System.IAsyncResult OnBeginGetToolbox(object[] inValues, System.AsyncCallback callback, object asyncState) {
            Renbevia.DataTypes.RenbeviaSession SESSIONDATA = ((Renbevia.DataTypes.RenbeviaSession)(inValues[0]));
            string TOOLBOXID = ((string)(inValues[1]));
            return this.BeginGetToolbox(SESSIONDATA, TOOLBOXID, callback, asyncState);
        }
        
        private object[] OnEndGetToolbox(System.IAsyncResult result) {
            Renbevia.DataTypes.RenbeviaSession SESSIONDATA = this.GetDefaultValueForInitialization<Renbevia.DataTypes.RenbeviaSession>();
            Renbevia.DataTypes.ToolBoxUserState retVal = this.EndGetToolbox(result, out SESSIONDATA);
            return new object[] {
                    SESSIONDATA,
                    retVal};
        }
        
        private void OnGetToolboxCompleted(object state) {
            if ((this.GetToolboxCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetToolboxCompleted(this, new GetToolboxCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void GetToolboxAsync(Renbevia.DataTypes.RenbeviaSession SESSIONDATA, string TOOLBOXID) {
            this.GetToolboxAsync(SESSIONDATA, TOOLBOXID, null);
        }
        
        /// <remarks/>
        public void GetToolboxAsync(Renbevia.DataTypes.RenbeviaSession SESSIONDATA, string TOOLBOXID, object userState) {
            if ((this.onBeginGetToolboxDelegate == null)) {
                this.onBeginGetToolboxDelegate = new BeginOperationDelegate(this.OnBeginGetToolbox);
            }
            if ((this.onEndGetToolboxDelegate == null)) {
                this.onEndGetToolboxDelegate = new EndOperationDelegate(this.OnEndGetToolbox);
            }
            if ((this.onGetToolboxCompletedDelegate == null)) {
                this.onGetToolboxCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetToolboxCompleted);
            }
            base.InvokeAsync(this.onBeginGetToolboxDelegate, new object[] {
                        SESSIONDATA,
                        TOOLBOXID}, this.onEndGetToolboxDelegate, this.onGetToolboxCompletedDelegate, userState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PutMenuResponse ManagerMenuSoap.PutMenu(PutMenuRequest request) {
            return base.Channel.PutMenu(request);
        }
        
        /// <remarks/>
        public byte[] PutMenu(ref Renbevia.DataTypes.RenbeviaSession SESSIONDATA, Renbevia.DataTypes.MainMenuUserState MENU) {
            PutMenuRequest inValue = new PutMenuRequest();
            inValue.Body = new PutMenuRequestBody();
            inValue.Body.SESSIONDATA = SESSIONDATA;
            inValue.Body.MENU = MENU;
            PutMenuResponse retVal = ((ManagerMenuSoap)(this)).PutMenu(inValue);
            SESSIONDATA = retVal.Body.SESSIONDATA;
            return retVal.Body.PutMenuResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ManagerMenuSoap.BeginPutMenu(PutMenuRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginPutMenu(request, callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPutMenu(Renbevia.DataTypes.RenbeviaSession SESSIONDATA, Renbevia.DataTypes.MainMenuUserState MENU, System.AsyncCallback callback, object asyncState) {
            PutMenuRequest inValue = new PutMenuRequest();
            inValue.Body = new PutMenuRequestBody();
            inValue.Body.SESSIONDATA = SESSIONDATA;
            inValue.Body.MENU = MENU;
            return ((ManagerMenuSoap)(this)).BeginPutMenu(inValue, callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PutMenuResponse ManagerMenuSoap.EndPutMenu(System.IAsyncResult result) {
            return base.Channel.EndPutMenu(result);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public byte[] EndPutMenu(System.IAsyncResult result, out Renbevia.DataTypes.RenbeviaSession SESSIONDATA) {
            PutMenuResponse retVal = ((ManagerMenuSoap)(this)).EndPutMenu(result);
            SESSIONDATA = retVal.Body.SESSIONDATA;
            return retVal.Body.PutMenuResult;
        }
        
        private System.IAsyncResult OnBeginPutMenu(object[] inValues, System.AsyncCallback callback, object asyncState) {
            Renbevia.DataTypes.RenbeviaSession SESSIONDATA = ((Renbevia.DataTypes.RenbeviaSession)(inValues[0]));
            Renbevia.DataTypes.MainMenuUserState MENU = ((Renbevia.DataTypes.MainMenuUserState)(inValues[1]));
            return this.BeginPutMenu(SESSIONDATA, MENU, callback, asyncState);
        }
        
        private object[] OnEndPutMenu(System.IAsyncResult result) {
            Renbevia.DataTypes.RenbeviaSession SESSIONDATA = this.GetDefaultValueForInitialization<Renbevia.DataTypes.RenbeviaSession>();
            byte[] retVal = this.EndPutMenu(result, out SESSIONDATA);
            return new object[] {
                    SESSIONDATA,
                    retVal};
        }
        
        private void OnPutMenuCompleted(object state) {
            if ((this.PutMenuCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.PutMenuCompleted(this, new PutMenuCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void PutMenuAsync(Renbevia.DataTypes.RenbeviaSession SESSIONDATA, Renbevia.DataTypes.MainMenuUserState MENU) {
            this.PutMenuAsync(SESSIONDATA, MENU, null);
        }
        
        /// <remarks/>
        public void PutMenuAsync(Renbevia.DataTypes.RenbeviaSession SESSIONDATA, Renbevia.DataTypes.MainMenuUserState MENU, object userState) {
            if ((this.onBeginPutMenuDelegate == null)) {
                this.onBeginPutMenuDelegate = new BeginOperationDelegate(this.OnBeginPutMenu);
            }
            if ((this.onEndPutMenuDelegate == null)) {
                this.onEndPutMenuDelegate = new EndOperationDelegate(this.OnEndPutMenu);
            }
            if ((this.onPutMenuCompletedDelegate == null)) {
                this.onPutMenuCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPutMenuCompleted);
            }
            base.InvokeAsync(this.onBeginPutMenuDelegate, new object[] {
                        SESSIONDATA,
                        MENU}, this.onEndPutMenuDelegate, this.onPutMenuCompletedDelegate, userState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PutToolbarResponse ManagerMenuSoap.PutToolbar(PutToolbarRequest request) {
            return base.Channel.PutToolbar(request);
        }
        
        /// <remarks/>
        public byte[] PutToolbar(ref Renbevia.DataTypes.RenbeviaSession SESSIONDATA, ToolBarUserState TOOLBAR) {
            PutToolbarRequest inValue = new PutToolbarRequest();
            inValue.Body = new PutToolbarRequestBody();
            inValue.Body.SESSIONDATA = SESSIONDATA;
            inValue.Body.TOOLBAR = TOOLBAR;
            PutToolbarResponse retVal = ((ManagerMenuSoap)(this)).PutToolbar(inValue);
            SESSIONDATA = retVal.Body.SESSIONDATA;
            return retVal.Body.PutToolbarResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ManagerMenuSoap.BeginPutToolbar(PutToolbarRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginPutToolbar(request, callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPutToolbar(Renbevia.DataTypes.RenbeviaSession SESSIONDATA, ToolBarUserState TOOLBAR, System.AsyncCallback callback, object asyncState) {
            PutToolbarRequest inValue = new PutToolbarRequest();
            inValue.Body = new PutToolbarRequestBody();
            inValue.Body.SESSIONDATA = SESSIONDATA;
            inValue.Body.TOOLBAR = TOOLBAR;
            return ((ManagerMenuSoap)(this)).BeginPutToolbar(inValue, callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PutToolbarResponse ManagerMenuSoap.EndPutToolbar(System.IAsyncResult result) {
            return base.Channel.EndPutToolbar(result);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public byte[] EndPutToolbar(System.IAsyncResult result, out Renbevia.DataTypes.RenbeviaSession SESSIONDATA) {
            PutToolbarResponse retVal = ((ManagerMenuSoap)(this)).EndPutToolbar(result);
            SESSIONDATA = retVal.Body.SESSIONDATA;
            return retVal.Body.PutToolbarResult;
        }
        
        private System.IAsyncResult OnBeginPutToolbar(object[] inValues, System.AsyncCallback callback, object asyncState) {
            Renbevia.DataTypes.RenbeviaSession SESSIONDATA = ((Renbevia.DataTypes.RenbeviaSession)(inValues[0]));
            ToolBarUserState TOOLBAR = ((ToolBarUserState)(inValues[1]));
            return this.BeginPutToolbar(SESSIONDATA, TOOLBAR, callback, asyncState);
        }
        
        private object[] OnEndPutToolbar(System.IAsyncResult result) {
            Renbevia.DataTypes.RenbeviaSession SESSIONDATA = this.GetDefaultValueForInitialization<Renbevia.DataTypes.RenbeviaSession>();
            byte[] retVal = this.EndPutToolbar(result, out SESSIONDATA);
            return new object[] {
                    SESSIONDATA,
                    retVal};
        }
        
        private void OnPutToolbarCompleted(object state) {
            if ((this.PutToolbarCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.PutToolbarCompleted(this, new PutToolbarCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void PutToolbarAsync(Renbevia.DataTypes.RenbeviaSession SESSIONDATA, ToolBarUserState TOOLBAR) {
            this.PutToolbarAsync(SESSIONDATA, TOOLBAR, null);
        }
        
        /// <remarks/>
        public void PutToolbarAsync(Renbevia.DataTypes.RenbeviaSession SESSIONDATA, ToolBarUserState TOOLBAR, object userState) {
            if ((this.onBeginPutToolbarDelegate == null)) {
                this.onBeginPutToolbarDelegate = new BeginOperationDelegate(this.OnBeginPutToolbar);
            }
            if ((this.onEndPutToolbarDelegate == null)) {
                this.onEndPutToolbarDelegate = new EndOperationDelegate(this.OnEndPutToolbar);
            }
            if ((this.onPutToolbarCompletedDelegate == null)) {
                this.onPutToolbarCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPutToolbarCompleted);
            }
            base.InvokeAsync(this.onBeginPutToolbarDelegate, new object[] {
                        SESSIONDATA,
                        TOOLBAR}, this.onEndPutToolbarDelegate, this.onPutToolbarCompletedDelegate, userState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PutToolboxResponse ManagerMenuSoap.PutToolbox(PutToolboxRequest request) {
            return base.Channel.PutToolbox(request);
        }
        
        /// <remarks/>
        public byte[] PutToolbox(ref Renbevia.DataTypes.RenbeviaSession SESSIONDATA, Renbevia.DataTypes.ToolBoxUserState TOOLBOX) {
            PutToolboxRequest inValue = new PutToolboxRequest();
            inValue.Body = new PutToolboxRequestBody();
            inValue.Body.SESSIONDATA = SESSIONDATA;
            inValue.Body.TOOLBOX = TOOLBOX;
            PutToolboxResponse retVal = ((ManagerMenuSoap)(this)).PutToolbox(inValue);
            SESSIONDATA = retVal.Body.SESSIONDATA;
            return retVal.Body.PutToolboxResult;
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ManagerMenuSoap.BeginPutToolbox(PutToolboxRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginPutToolbox(request, callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPutToolbox(Renbevia.DataTypes.RenbeviaSession SESSIONDATA, Renbevia.DataTypes.ToolBoxUserState TOOLBOX, System.AsyncCallback callback, object asyncState) {
            PutToolboxRequest inValue = new PutToolboxRequest();
            inValue.Body = new PutToolboxRequestBody();
            inValue.Body.SESSIONDATA = SESSIONDATA;
            inValue.Body.TOOLBOX = TOOLBOX;
            return ((ManagerMenuSoap)(this)).BeginPutToolbox(inValue, callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PutToolboxResponse ManagerMenuSoap.EndPutToolbox(System.IAsyncResult result) {
            return base.Channel.EndPutToolbox(result);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public byte[] EndPutToolbox(System.IAsyncResult result, out Renbevia.DataTypes.RenbeviaSession SESSIONDATA) {
            PutToolboxResponse retVal = ((ManagerMenuSoap)(this)).EndPutToolbox(result);
            SESSIONDATA = retVal.Body.SESSIONDATA;
            return retVal.Body.PutToolboxResult;
        }
        
        private System.IAsyncResult OnBeginPutToolbox(object[] inValues, System.AsyncCallback callback, object asyncState) {
            Renbevia.DataTypes.RenbeviaSession SESSIONDATA = ((Renbevia.DataTypes.RenbeviaSession)(inValues[0]));
            Renbevia.DataTypes.ToolBoxUserState TOOLBOX = ((Renbevia.DataTypes.ToolBoxUserState)(inValues[1]));
            return this.BeginPutToolbox(SESSIONDATA, TOOLBOX, callback, asyncState);
        }
        
        private object[] OnEndPutToolbox(System.IAsyncResult result) {
            Renbevia.DataTypes.RenbeviaSession SESSIONDATA = this.GetDefaultValueForInitialization<Renbevia.DataTypes.RenbeviaSession>();
            byte[] retVal = this.EndPutToolbox(result, out SESSIONDATA);
            return new object[] {
                    SESSIONDATA,
                    retVal};
        }
        
        private void OnPutToolboxCompleted(object state) {
            if ((this.PutToolboxCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.PutToolboxCompleted(this, new PutToolboxCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void PutToolboxAsync(Renbevia.DataTypes.RenbeviaSession SESSIONDATA, Renbevia.DataTypes.ToolBoxUserState TOOLBOX) {
            this.PutToolboxAsync(SESSIONDATA, TOOLBOX, null);
        }
        
        /// <remarks/>
        public void PutToolboxAsync(Renbevia.DataTypes.RenbeviaSession SESSIONDATA, Renbevia.DataTypes.ToolBoxUserState TOOLBOX, object userState) {
            if ((this.onBeginPutToolboxDelegate == null)) {
                this.onBeginPutToolboxDelegate = new BeginOperationDelegate(this.OnBeginPutToolbox);
            }
            if ((this.onEndPutToolboxDelegate == null)) {
                this.onEndPutToolboxDelegate = new EndOperationDelegate(this.OnEndPutToolbox);
            }
            if ((this.onPutToolboxCompletedDelegate == null)) {
                this.onPutToolboxCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPutToolboxCompleted);
            }
            base.InvokeAsync(this.onBeginPutToolboxDelegate, new object[] {
                        SESSIONDATA,
                        TOOLBOX}, this.onEndPutToolboxDelegate, this.onPutToolboxCompletedDelegate, userState);
        }
        
        public static ManagerMenuSoapClient CreatePreparedInstance() {
            string webServiceName = "SYS.HYBRIDSHELL.ManagerMenu";
            return CacheWebserviceHelpers.GetPreparedSoapClient<ManagerMenuSoapClient>(webServiceName);
        }
        
        public Renbevia.DataTypes.MainMenuUserState GetMenuComplex(ref Renbevia.DataTypes.RenbeviaSession SESSIONDATA, string MENUID, out System.Exception ex) {
            ex = null;
            object[] p         = CacheWebserviceHelpers.PackParameters(SESSIONDATA, MENUID);
            object res         = CacheWebserviceHelpers.PerformComplexAsyncCall(this, "GetMenu", ref p);
            SESSIONDATA        = (Renbevia.DataTypes.RenbeviaSession)p[0];
            if ( res is System.Exception ) { 
                ex = (System.Exception)res; 
                return null; 
            }
            return (Renbevia.DataTypes.MainMenuUserState)res;
        }
        
        public Renbevia.DataTypes.ToolBoxUserState GetToolboxComplex(ref Renbevia.DataTypes.RenbeviaSession SESSIONDATA, string TOOLBOXID, out System.Exception ex) {
            ex = null;
            object[] p         = CacheWebserviceHelpers.PackParameters(SESSIONDATA, TOOLBOXID);
            object res         = CacheWebserviceHelpers.PerformComplexAsyncCall(this, "GetToolbox", ref p);
            SESSIONDATA        = (Renbevia.DataTypes.RenbeviaSession)p[0];
            if ( res is System.Exception ) { 
                ex = (System.Exception)res; 
                return null; 
            }
            return (Renbevia.DataTypes.ToolBoxUserState)res;
        }
        
        public byte[] PutMenuComplex(ref Renbevia.DataTypes.RenbeviaSession SESSIONDATA, Renbevia.DataTypes.MainMenuUserState MENU, out System.Exception ex) {
            ex = null;
            object[] p         = CacheWebserviceHelpers.PackParameters(SESSIONDATA, MENU);
            object res         = CacheWebserviceHelpers.PerformComplexAsyncCall(this, "PutMenu", ref p);
            SESSIONDATA        = (Renbevia.DataTypes.RenbeviaSession)p[0];
            if ( res is System.Exception ) { 
                ex = (System.Exception)res; 
                return null; 
            }
            return (byte[])res;
        }
        
        public byte[] PutToolboxComplex(ref Renbevia.DataTypes.RenbeviaSession SESSIONDATA, Renbevia.DataTypes.ToolBoxUserState TOOLBOX, out System.Exception ex) {
            ex = null;
            object[] p         = CacheWebserviceHelpers.PackParameters(SESSIONDATA, TOOLBOX);
            object res         = CacheWebserviceHelpers.PerformComplexAsyncCall(this, "PutToolbox", ref p);
            SESSIONDATA        = (Renbevia.DataTypes.RenbeviaSession)p[0];
            if ( res is System.Exception ) { 
                ex = (System.Exception)res; 
                return null; 
            }
            return (byte[])res;
        }
    }
}
