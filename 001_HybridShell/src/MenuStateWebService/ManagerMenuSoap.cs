namespace HybridShell.MenuStateWebService {
    using System;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://service.example/Anwendung", ConfigurationName="MenuStateWebService.ManagerMenuSoap")]
    public interface ManagerMenuSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://renbevia.de/Anwendung/SYS.HYBRIDSHELL.ManagerMenu.GetMenu", ReplyAction="*")]
        GetMenuResponse GetMenu(GetMenuRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://renbevia.de/Anwendung/SYS.HYBRIDSHELL.ManagerMenu.GetMenu", ReplyAction="*")]
        System.IAsyncResult BeginGetMenu(GetMenuRequest request, System.AsyncCallback callback, object asyncState);
        
        GetMenuResponse EndGetMenu(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://renbevia.de/Anwendung/SYS.HYBRIDSHELL.ManagerMenu.GetToolbar", ReplyAction="*")]
        GetToolbarResponse GetToolbar(GetToolbarRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://renbevia.de/Anwendung/SYS.HYBRIDSHELL.ManagerMenu.GetToolbar", ReplyAction="*")]
        System.IAsyncResult BeginGetToolbar(GetToolbarRequest request, System.AsyncCallback callback, object asyncState);
        
        GetToolbarResponse EndGetToolbar(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://renbevia.de/Anwendung/SYS.HYBRIDSHELL.ManagerMenu.GetToolbox", ReplyAction="*")]
        GetToolboxResponse GetToolbox(GetToolboxRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://renbevia.de/Anwendung/SYS.HYBRIDSHELL.ManagerMenu.GetToolbox", ReplyAction="*")]
        System.IAsyncResult BeginGetToolbox(GetToolboxRequest request, System.AsyncCallback callback, object asyncState);
        
        GetToolboxResponse EndGetToolbox(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://renbevia.de/Anwendung/SYS.HYBRIDSHELL.ManagerMenu.PutMenu", ReplyAction="*")]
        PutMenuResponse PutMenu(PutMenuRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://renbevia.de/Anwendung/SYS.HYBRIDSHELL.ManagerMenu.PutMenu", ReplyAction="*")]
        System.IAsyncResult BeginPutMenu(PutMenuRequest request, System.AsyncCallback callback, object asyncState);
        
        PutMenuResponse EndPutMenu(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://renbevia.de/Anwendung/SYS.HYBRIDSHELL.ManagerMenu.PutToolbar", ReplyAction="*")]
        PutToolbarResponse PutToolbar(PutToolbarRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://renbevia.de/Anwendung/SYS.HYBRIDSHELL.ManagerMenu.PutToolbar", ReplyAction="*")]
        System.IAsyncResult BeginPutToolbar(PutToolbarRequest request, System.AsyncCallback callback, object asyncState);
        
        PutToolbarResponse EndPutToolbar(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://renbevia.de/Anwendung/SYS.HYBRIDSHELL.ManagerMenu.PutToolbox", ReplyAction="*")]
        PutToolboxResponse PutToolbox(PutToolboxRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://renbevia.de/Anwendung/SYS.HYBRIDSHELL.ManagerMenu.PutToolbox", ReplyAction="*")]
        System.IAsyncResult BeginPutToolbox(PutToolboxRequest request, System.AsyncCallback callback, object asyncState);
        
        PutToolboxResponse EndPutToolbox(System.IAsyncResult result);
    }
}
