namespace SyriRen.Werks.RemoteServices.com.selnevik.services_3.WerksService {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.17379")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="WerksService30Soap", Namespace="http://www.selnevik.com/schemas/werksservice/")]
    public class WerksService30 : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback HelloWorldOperationCompleted;
        
        private System.Threading.SendOrPostCallback RegisterSiteOperationCompleted;
        
        private System.Threading.SendOrPostCallback HeartbeatOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetOfflineOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetStreamingStateOperationCompleted;
        
        private System.Threading.SendOrPostCallback RegisterCameras2OperationCompleted;
        
        private System.Threading.SendOrPostCallback RegisterCamerasOperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateCamerasOperationCompleted;
        
        private System.Threading.SendOrPostCallback RequestAuthTicketOperationCompleted;
        
        private System.Threading.SendOrPostCallback CheckAccountAvailabilityOperationCompleted;
        
        private System.Threading.SendOrPostCallback CheckAccountValidityOperationCompleted;
        
        private System.Threading.SendOrPostCallback CreateUserAccountOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        public WerksService30() {
            this.Url = global::SyriRen.Werks.RemoteServices.Properties.Settings.Default.RemoteServices_com_selnevik_services_3_WerksService_WerksService30;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public event HelloWorldCompletedEventHandler HelloWorldCompleted;
        
        public event RegisterSiteCompletedEventHandler RegisterSiteCompleted;
        
        public event HeartbeatCompletedEventHandler HeartbeatCompleted;
        
        public event SetOfflineCompletedEventHandler SetOfflineCompleted;
        
        public event SetStreamingStateCompletedEventHandler SetStreamingStateCompleted;
        
        public event RegisterCameras2CompletedEventHandler RegisterCameras2Completed;
        
        public event RegisterCamerasCompletedEventHandler RegisterCamerasCompleted;
        
        public event UpdateCamerasCompletedEventHandler UpdateCamerasCompleted;
        
        public event RequestAuthTicketCompletedEventHandler RequestAuthTicketCompleted;
        
        public event CheckAccountAvailabilityCompletedEventHandler CheckAccountAvailabilityCompleted;
        
        public event CheckAccountValidityCompletedEventHandler CheckAccountValidityCompleted;
        
        public event CreateUserAccountCompletedEventHandler CreateUserAccountCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.selnevik.com/schemas/werksservice/HelloWorld", RequestNamespace="http://www.selnevik.com/schemas/werksservice/", ResponseNamespace="http://www.selnevik.com/schemas/werksservice/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string HelloWorld() {
            object[] results = this.Invoke("HelloWorld", new object[0]);
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginHelloWorld(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("HelloWorld", new object[0], callback, asyncState);
        }
        
        public string EndHelloWorld(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        public void HelloWorldAsync() {
            this.HelloWorldAsync(null);
        }
        
        public void HelloWorldAsync(object userState) {
            if ((this.HelloWorldOperationCompleted == null)) {
                this.HelloWorldOperationCompleted = new System.Threading.SendOrPostCallback(this.OnHelloWorldOperationCompleted);
            }
            this.InvokeAsync("HelloWorld", new object[0], this.HelloWorldOperationCompleted, userState);
        }
        
        private void OnHelloWorldOperationCompleted(object arg) {
            if ((this.HelloWorldCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.HelloWorldCompleted(this, new HelloWorldCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.selnevik.com/schemas/werksservice/RegisterSite", RequestNamespace="http://www.selnevik.com/schemas/werksservice/", ResponseNamespace="http://www.selnevik.com/schemas/werksservice/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResponseType RegisterSite(string username, string password, System.Guid siteGuid, string siteName, int major, int minor, int build, int revision) {
            object[] results = this.Invoke("RegisterSite", new object[] {
                        username,
                        password,
                        siteGuid,
                        siteName,
                        major,
                        minor,
                        build,
                        revision});
            return ((ResponseType)(results[0]));
        }
        
        public System.IAsyncResult BeginRegisterSite(string username, string password, System.Guid siteGuid, string siteName, int major, int minor, int build, int revision, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RegisterSite", new object[] {
                        username,
                        password,
                        siteGuid,
                        siteName,
                        major,
                        minor,
                        build,
                        revision}, callback, asyncState);
        }
        
        public ResponseType EndRegisterSite(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ResponseType)(results[0]));
        }
        
        public void RegisterSiteAsync(string username, string password, System.Guid siteGuid, string siteName, int major, int minor, int build, int revision) {
            this.RegisterSiteAsync(username, password, siteGuid, siteName, major, minor, build, revision, null);
        }
        
        public void RegisterSiteAsync(string username, string password, System.Guid siteGuid, string siteName, int major, int minor, int build, int revision, object userState) {
            if ((this.RegisterSiteOperationCompleted == null)) {
                this.RegisterSiteOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRegisterSiteOperationCompleted);
            }
            this.InvokeAsync("RegisterSite", new object[] {
                        username,
                        password,
                        siteGuid,
                        siteName,
                        major,
                        minor,
                        build,
                        revision}, this.RegisterSiteOperationCompleted, userState);
        }
        
        private void OnRegisterSiteOperationCompleted(object arg) {
            if ((this.RegisterSiteCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RegisterSiteCompleted(this, new RegisterSiteCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.selnevik.com/schemas/werksservice/Heartbeat", RequestNamespace="http://www.selnevik.com/schemas/werksservice/", ResponseNamespace="http://www.selnevik.com/schemas/werksservice/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public HeartbeatResponseType2 Heartbeat(string username, string password, System.Guid siteGuid) {
            object[] results = this.Invoke("Heartbeat", new object[] {
                        username,
                        password,
                        siteGuid});
            return ((HeartbeatResponseType2)(results[0]));
        }
        
        public System.IAsyncResult BeginHeartbeat(string username, string password, System.Guid siteGuid, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Heartbeat", new object[] {
                        username,
                        password,
                        siteGuid}, callback, asyncState);
        }
        
        public HeartbeatResponseType2 EndHeartbeat(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((HeartbeatResponseType2)(results[0]));
        }
        
        public void HeartbeatAsync(string username, string password, System.Guid siteGuid) {
            this.HeartbeatAsync(username, password, siteGuid, null);
        }
        
        public void HeartbeatAsync(string username, string password, System.Guid siteGuid, object userState) {
            if ((this.HeartbeatOperationCompleted == null)) {
                this.HeartbeatOperationCompleted = new System.Threading.SendOrPostCallback(this.OnHeartbeatOperationCompleted);
            }
            this.InvokeAsync("Heartbeat", new object[] {
                        username,
                        password,
                        siteGuid}, this.HeartbeatOperationCompleted, userState);
        }
        
        private void OnHeartbeatOperationCompleted(object arg) {
            if ((this.HeartbeatCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.HeartbeatCompleted(this, new HeartbeatCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.selnevik.com/schemas/werksservice/SetOffline", RequestNamespace="http://www.selnevik.com/schemas/werksservice/", ResponseNamespace="http://www.selnevik.com/schemas/werksservice/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResponseType SetOffline(string username, string password, System.Guid siteGuid) {
            object[] results = this.Invoke("SetOffline", new object[] {
                        username,
                        password,
                        siteGuid});
            return ((ResponseType)(results[0]));
        }
        
        public System.IAsyncResult BeginSetOffline(string username, string password, System.Guid siteGuid, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SetOffline", new object[] {
                        username,
                        password,
                        siteGuid}, callback, asyncState);
        }
        
        public ResponseType EndSetOffline(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ResponseType)(results[0]));
        }
        
        public void SetOfflineAsync(string username, string password, System.Guid siteGuid) {
            this.SetOfflineAsync(username, password, siteGuid, null);
        }
        
        public void SetOfflineAsync(string username, string password, System.Guid siteGuid, object userState) {
            if ((this.SetOfflineOperationCompleted == null)) {
                this.SetOfflineOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetOfflineOperationCompleted);
            }
            this.InvokeAsync("SetOffline", new object[] {
                        username,
                        password,
                        siteGuid}, this.SetOfflineOperationCompleted, userState);
        }
        
        private void OnSetOfflineOperationCompleted(object arg) {
            if ((this.SetOfflineCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetOfflineCompleted(this, new SetOfflineCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.selnevik.com/schemas/werksservice/SetStreamingState", RequestNamespace="http://www.selnevik.com/schemas/werksservice/", ResponseNamespace="http://www.selnevik.com/schemas/werksservice/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResponseType SetStreamingState(string username, string password, System.Guid siteGuid, string url, string server, int state, bool durationValid, int duration) {
            object[] results = this.Invoke("SetStreamingState", new object[] {
                        username,
                        password,
                        siteGuid,
                        url,
                        server,
                        state,
                        durationValid,
                        duration});
            return ((ResponseType)(results[0]));
        }
        
        public System.IAsyncResult BeginSetStreamingState(string username, string password, System.Guid siteGuid, string url, string server, int state, bool durationValid, int duration, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SetStreamingState", new object[] {
                        username,
                        password,
                        siteGuid,
                        url,
                        server,
                        state,
                        durationValid,
                        duration}, callback, asyncState);
        }
        
        public ResponseType EndSetStreamingState(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ResponseType)(results[0]));
        }
        
        public void SetStreamingStateAsync(string username, string password, System.Guid siteGuid, string url, string server, int state, bool durationValid, int duration) {
            this.SetStreamingStateAsync(username, password, siteGuid, url, server, state, durationValid, duration, null);
        }
        
        public void SetStreamingStateAsync(string username, string password, System.Guid siteGuid, string url, string server, int state, bool durationValid, int duration, object userState) {
            if ((this.SetStreamingStateOperationCompleted == null)) {
                this.SetStreamingStateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetStreamingStateOperationCompleted);
            }
            this.InvokeAsync("SetStreamingState", new object[] {
                        username,
                        password,
                        siteGuid,
                        url,
                        server,
                        state,
                        durationValid,
                        duration}, this.SetStreamingStateOperationCompleted, userState);
        }
        
        private void OnSetStreamingStateOperationCompleted(object arg) {
            if ((this.SetStreamingStateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetStreamingStateCompleted(this, new SetStreamingStateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.selnevik.com/schemas/werksservice/RegisterCameras2", RequestNamespace="http://www.selnevik.com/schemas/werksservice/", ResponseNamespace="http://www.selnevik.com/schemas/werksservice/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResponseType RegisterCameras2(string username, string password, System.Guid siteGuid, WerksCameraType[] cameras) {
            object[] results = this.Invoke("RegisterCameras2", new object[] {
                        username,
                        password,
                        siteGuid,
                        cameras});
            return ((ResponseType)(results[0]));
        }
        
        public System.IAsyncResult BeginRegisterCameras2(string username, string password, System.Guid siteGuid, WerksCameraType[] cameras, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RegisterCameras2", new object[] {
                        username,
                        password,
                        siteGuid,
                        cameras}, callback, asyncState);
        }
        
        public ResponseType EndRegisterCameras2(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ResponseType)(results[0]));
        }
        
        public void RegisterCameras2Async(string username, string password, System.Guid siteGuid, WerksCameraType[] cameras) {
            this.RegisterCameras2Async(username, password, siteGuid, cameras, null);
        }
        
        public void RegisterCameras2Async(string username, string password, System.Guid siteGuid, WerksCameraType[] cameras, object userState) {
            if ((this.RegisterCameras2OperationCompleted == null)) {
                this.RegisterCameras2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnRegisterCameras2OperationCompleted);
            }
            this.InvokeAsync("RegisterCameras2", new object[] {
                        username,
                        password,
                        siteGuid,
                        cameras}, this.RegisterCameras2OperationCompleted, userState);
        }
        
        private void OnRegisterCameras2OperationCompleted(object arg) {
            if ((this.RegisterCameras2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RegisterCameras2Completed(this, new RegisterCameras2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.selnevik.com/schemas/werksservice/RegisterCameras", RequestNamespace="http://www.selnevik.com/schemas/werksservice/", ResponseNamespace="http://www.selnevik.com/schemas/werksservice/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResponseType RegisterCameras(string username, string password, System.Guid siteGuid, WerksCameraType[] cameras) {
            object[] results = this.Invoke("RegisterCameras", new object[] {
                        username,
                        password,
                        siteGuid,
                        cameras});
            return ((ResponseType)(results[0]));
        }
        
        public System.IAsyncResult BeginRegisterCameras(string username, string password, System.Guid siteGuid, WerksCameraType[] cameras, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RegisterCameras", new object[] {
                        username,
                        password,
                        siteGuid,
                        cameras}, callback, asyncState);
        }
        
        public ResponseType EndRegisterCameras(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ResponseType)(results[0]));
        }
        
        public void RegisterCamerasAsync(string username, string password, System.Guid siteGuid, WerksCameraType[] cameras) {
            this.RegisterCamerasAsync(username, password, siteGuid, cameras, null);
        }
        
        public void RegisterCamerasAsync(string username, string password, System.Guid siteGuid, WerksCameraType[] cameras, object userState) {
            if ((this.RegisterCamerasOperationCompleted == null)) {
                this.RegisterCamerasOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRegisterCamerasOperationCompleted);
            }
            this.InvokeAsync("RegisterCameras", new object[] {
                        username,
                        password,
                        siteGuid,
                        cameras}, this.RegisterCamerasOperationCompleted, userState);
        }
        
        private void OnRegisterCamerasOperationCompleted(object arg) {
            if ((this.RegisterCamerasCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RegisterCamerasCompleted(this, new RegisterCamerasCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.selnevik.com/schemas/werksservice/UpdateCameras", RequestNamespace="http://www.selnevik.com/schemas/werksservice/", ResponseNamespace="http://www.selnevik.com/schemas/werksservice/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResponseType UpdateCameras(string username, string password, System.Guid siteGuid, WerksCameraType[] cameras) {
            object[] results = this.Invoke("UpdateCameras", new object[] {
                        username,
                        password,
                        siteGuid,
                        cameras});
            return ((ResponseType)(results[0]));
        }
        
        public System.IAsyncResult BeginUpdateCameras(string username, string password, System.Guid siteGuid, WerksCameraType[] cameras, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UpdateCameras", new object[] {
                        username,
                        password,
                        siteGuid,
                        cameras}, callback, asyncState);
        }
        
        public ResponseType EndUpdateCameras(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ResponseType)(results[0]));
        }
        
        public void UpdateCamerasAsync(string username, string password, System.Guid siteGuid, WerksCameraType[] cameras) {
            this.UpdateCamerasAsync(username, password, siteGuid, cameras, null);
        }
        
        public void UpdateCamerasAsync(string username, string password, System.Guid siteGuid, WerksCameraType[] cameras, object userState) {
            if ((this.UpdateCamerasOperationCompleted == null)) {
                this.UpdateCamerasOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateCamerasOperationCompleted);
            }
            this.InvokeAsync("UpdateCameras", new object[] {
                        username,
                        password,
                        siteGuid,
                        cameras}, this.UpdateCamerasOperationCompleted, userState);
        }
        
        private void OnUpdateCamerasOperationCompleted(object arg) {
            if ((this.UpdateCamerasCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateCamerasCompleted(this, new UpdateCamerasCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.selnevik.com/schemas/werksservice/RequestAuthTicket", RequestNamespace="http://www.selnevik.com/schemas/werksservice/", ResponseNamespace="http://www.selnevik.com/schemas/werksservice/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string RequestAuthTicket(string ticketRequest) {
            object[] results = this.Invoke("RequestAuthTicket", new object[] {
                        ticketRequest});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginRequestAuthTicket(string ticketRequest, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RequestAuthTicket", new object[] {
                        ticketRequest}, callback, asyncState);
        }
        
        public string EndRequestAuthTicket(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        public void RequestAuthTicketAsync(string ticketRequest) {
            this.RequestAuthTicketAsync(ticketRequest, null);
        }
        
        public void RequestAuthTicketAsync(string ticketRequest, object userState) {
            if ((this.RequestAuthTicketOperationCompleted == null)) {
                this.RequestAuthTicketOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRequestAuthTicketOperationCompleted);
            }
            this.InvokeAsync("RequestAuthTicket", new object[] {
                        ticketRequest}, this.RequestAuthTicketOperationCompleted, userState);
        }
        
        private void OnRequestAuthTicketOperationCompleted(object arg) {
            if ((this.RequestAuthTicketCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RequestAuthTicketCompleted(this, new RequestAuthTicketCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.selnevik.com/schemas/werksservice/CheckAccountAvailability", RequestNamespace="http://www.selnevik.com/schemas/werksservice/", ResponseNamespace="http://www.selnevik.com/schemas/werksservice/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AccountResponse CheckAccountAvailability(string ticket, string username) {
            object[] results = this.Invoke("CheckAccountAvailability", new object[] {
                        ticket,
                        username});
            return ((AccountResponse)(results[0]));
        }
        
        public System.IAsyncResult BeginCheckAccountAvailability(string ticket, string username, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CheckAccountAvailability", new object[] {
                        ticket,
                        username}, callback, asyncState);
        }
        
        public AccountResponse EndCheckAccountAvailability(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((AccountResponse)(results[0]));
        }
        
        public void CheckAccountAvailabilityAsync(string ticket, string username) {
            this.CheckAccountAvailabilityAsync(ticket, username, null);
        }
        
        public void CheckAccountAvailabilityAsync(string ticket, string username, object userState) {
            if ((this.CheckAccountAvailabilityOperationCompleted == null)) {
                this.CheckAccountAvailabilityOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCheckAccountAvailabilityOperationCompleted);
            }
            this.InvokeAsync("CheckAccountAvailability", new object[] {
                        ticket,
                        username}, this.CheckAccountAvailabilityOperationCompleted, userState);
        }
        
        private void OnCheckAccountAvailabilityOperationCompleted(object arg) {
            if ((this.CheckAccountAvailabilityCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CheckAccountAvailabilityCompleted(this, new CheckAccountAvailabilityCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.selnevik.com/schemas/werksservice/CheckAccountValidity", RequestNamespace="http://www.selnevik.com/schemas/werksservice/", ResponseNamespace="http://www.selnevik.com/schemas/werksservice/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AccountResponse CheckAccountValidity(string ticket, string username, string password) {
            object[] results = this.Invoke("CheckAccountValidity", new object[] {
                        ticket,
                        username,
                        password});
            return ((AccountResponse)(results[0]));
        }
        
        public System.IAsyncResult BeginCheckAccountValidity(string ticket, string username, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CheckAccountValidity", new object[] {
                        ticket,
                        username,
                        password}, callback, asyncState);
        }
        
        public AccountResponse EndCheckAccountValidity(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((AccountResponse)(results[0]));
        }
        
        public void CheckAccountValidityAsync(string ticket, string username, string password) {
            this.CheckAccountValidityAsync(ticket, username, password, null);
        }
        
        public void CheckAccountValidityAsync(string ticket, string username, string password, object userState) {
            if ((this.CheckAccountValidityOperationCompleted == null)) {
                this.CheckAccountValidityOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCheckAccountValidityOperationCompleted);
            }
            this.InvokeAsync("CheckAccountValidity", new object[] {
                        ticket,
                        username,
                        password}, this.CheckAccountValidityOperationCompleted, userState);
        }
        
        private void OnCheckAccountValidityOperationCompleted(object arg) {
            if ((this.CheckAccountValidityCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CheckAccountValidityCompleted(this, new CheckAccountValidityCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.selnevik.com/schemas/werksservice/CreateUserAccount", RequestNamespace="http://www.selnevik.com/schemas/werksservice/", ResponseNamespace="http://www.selnevik.com/schemas/werksservice/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AccountResponse CreateUserAccount(string ticket, string firstName, string lastName, string username, string password, string secretQuestion, string secretAnswer, bool accept, bool contact, string purchased) {
            object[] results = this.Invoke("CreateUserAccount", new object[] {
                        ticket,
                        firstName,
                        lastName,
                        username,
                        password,
                        secretQuestion,
                        secretAnswer,
                        accept,
                        contact,
                        purchased});
            return ((AccountResponse)(results[0]));
        }
        
        public System.IAsyncResult BeginCreateUserAccount(string ticket, string firstName, string lastName, string username, string password, string secretQuestion, string secretAnswer, bool accept, bool contact, string purchased, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CreateUserAccount", new object[] {
                        ticket,
                        firstName,
                        lastName,
                        username,
                        password,
                        secretQuestion,
                        secretAnswer,
                        accept,
                        contact,
                        purchased}, callback, asyncState);
        }
        
        public AccountResponse EndCreateUserAccount(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((AccountResponse)(results[0]));
        }
        
        public void CreateUserAccountAsync(string ticket, string firstName, string lastName, string username, string password, string secretQuestion, string secretAnswer, bool accept, bool contact, string purchased) {
            this.CreateUserAccountAsync(ticket, firstName, lastName, username, password, secretQuestion, secretAnswer, accept, contact, purchased, null);
        }
        
        public void CreateUserAccountAsync(string ticket, string firstName, string lastName, string username, string password, string secretQuestion, string secretAnswer, bool accept, bool contact, string purchased, object userState) {
            if ((this.CreateUserAccountOperationCompleted == null)) {
                this.CreateUserAccountOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCreateUserAccountOperationCompleted);
            }
            this.InvokeAsync("CreateUserAccount", new object[] {
                        ticket,
                        firstName,
                        lastName,
                        username,
                        password,
                        secretQuestion,
                        secretAnswer,
                        accept,
                        contact,
                        purchased}, this.CreateUserAccountOperationCompleted, userState);
        }
        
        private void OnCreateUserAccountOperationCompleted(object arg) {
            if ((this.CreateUserAccountCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CreateUserAccountCompleted(this, new CreateUserAccountCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
}
