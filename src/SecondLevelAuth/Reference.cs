/*
 * Wraps a remote SOAP authentication service in a client class. Each remote operation gets a
 * blocking method that calls Invoke and returns the reply as a string, plus two event-style
 * overloads that call InvokeAsync and report back through a per-operation callback field and a
 * public Completed event. The constructor reads the endpoint URL from application settings. The
 * Url and UseDefaultCredentials properties share one flag, so default credentials switched on for
 * a localhost endpoint are switched off when the URL later moves to another host.
 * GetTokenAndAuthStatus also has a Begin/End pair, and CancelAsync stops pending event-style
 * calls.
 */
namespace WEBBL.SecondLevelAuth {
    
    
    /// <summary>
    /// Client proxy for the ServiceSoap binding; HTTP transport, XML serialization of arguments and
    /// SOAP fault handling come from SoapHttpClientProtocol. The attributes make the debugger step
    /// over these members and make the designer open the class as code. An instance holds mutable
    /// state (Url, credentials, callbacks created on first use), so threads that share one instance
    /// and change Url or credentials affect each other's requests.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Web.Services.WebServiceBindingAttribute(Name="ServiceSoap", Namespace="http://auth.vendor.example")]
    public class Service : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Callback handed to InvokeAsync for Authenticate. It is null until the first
        /// AuthenticateAsync call creates it, and that same delegate is reused for every later call
        /// on this instance. The base class runs it when the reply arrives, and
        /// OnAuthenticateOperationCompleted turns it into the AuthenticateCompleted event.
        /// </summary>
        private System.Threading.SendOrPostCallback AuthenticateOperationCompleted;
        
        /// <summary>
        /// Completion callback for ActivateTokenAsync, created on first use and reused afterwards.
        /// </summary>
        private System.Threading.SendOrPostCallback ActivateTokenOperationCompleted;
        
        /// <summary>
        /// Completion callback for DeActivateTokenAsync, created on first use and reused
        /// afterwards.
        /// </summary>
        private System.Threading.SendOrPostCallback DeActivateTokenOperationCompleted;
        
        /// <summary>
        /// Completion callback for EnableTokenAsync; null until that method first runs.
        /// </summary>
        private System.Threading.SendOrPostCallback EnableTokenOperationCompleted;
        
        /// <summary>
        /// Completion callback for DisableTokenAsync; null until that method first runs.
        /// </summary>
        private System.Threading.SendOrPostCallback DisableTokenOperationCompleted;
        
        /// <summary>
        /// Completion callback for CreateTokenAsync, created on first use and reused afterwards.
        /// </summary>
        private System.Threading.SendOrPostCallback CreateTokenOperationCompleted;
        
        /// <summary>
        /// Completion callback for DeleteTokenAsync, created on first use and reused afterwards.
        /// </summary>
        private System.Threading.SendOrPostCallback DeleteTokenOperationCompleted;
        
        /// <summary>
        /// Completion callback for SynchronizeAsync; null until that method first runs.
        /// </summary>
        private System.Threading.SendOrPostCallback SynchronizeOperationCompleted;
        
        /// <summary>
        /// Completion callback for UnLockTokenAsync; null until that method first runs.
        /// </summary>
        private System.Threading.SendOrPostCallback UnLockTokenOperationCompleted;
        
        /// <summary>
        /// Completion callback for CheckTokenAndAuthStatusAsync, created on first use.
        /// </summary>
        private System.Threading.SendOrPostCallback CheckTokenAndAuthStatusOperationCompleted;
        
        /// <summary>
        /// Completion callback for ReGenerateCipherAsync, created on first use.
        /// </summary>
        private System.Threading.SendOrPostCallback ReGenerateCipherOperationCompleted;
        
        /// <summary>
        /// Completion callback for GenerateValidCipherAsync, created on first use.
        /// </summary>
        private System.Threading.SendOrPostCallback GenerateValidCipherOperationCompleted;
        
        /// <summary>
        /// Completion callback for AuthenticateMAsync, created on first use.
        /// </summary>
        private System.Threading.SendOrPostCallback AuthenticateMOperationCompleted;
        
        /// <summary>
        /// Completion callback for GenerateValidCipherMAsync, created on first use.
        /// </summary>
        private System.Threading.SendOrPostCallback GenerateValidCipherMOperationCompleted;
        
        /// <summary>
        /// Completion callback for UpdatePTNAsync, created on first use.
        /// </summary>
        private System.Threading.SendOrPostCallback UpdatePTNOperationCompleted;
        
        /// <summary>
        /// Completion callback for ReturnGridSizeAsync, created on first use.
        /// </summary>
        private System.Threading.SendOrPostCallback ReturnGridSizeOperationCompleted;
        
        /// <summary>
        /// Completion callback for AuthenticateNumericGridAsync, created on first use.
        /// </summary>
        private System.Threading.SendOrPostCallback AuthenticateNumericGridOperationCompleted;
        
        /// <summary>
        /// Completion callback for SendCipherGridByAdminAsync, created on first use.
        /// </summary>
        private System.Threading.SendOrPostCallback SendCipherGridByAdminOperationCompleted;
        
        /// <summary>
        /// Completion callback for GetRegenerateCoolingPeriodAsync, created on first use.
        /// </summary>
        private System.Threading.SendOrPostCallback GetRegenerateCoolingPeriodOperationCompleted;
        
        /// <summary>
        /// Completion callback for the event-style GetTokenAndAuthStatusAsync. The Begin/End pair
        /// does not use it.
        /// </summary>
        private System.Threading.SendOrPostCallback GetTokenAndAuthStatusOperationCompleted;
        
        /// <summary>
        /// Completion callback for AuthenticateWithSSOParamsAsync, created on first use.
        /// </summary>
        private System.Threading.SendOrPostCallback AuthenticateWithSSOParamsOperationCompleted;
        
        /// <summary>
        /// False only while default credentials are in force because the endpoint was local when
        /// the constructor ran, not because a caller chose them. The Url setter reads this flag to
        /// decide whether to undo that automatic choice. The UseDefaultCredentials setter sets it
        /// to true on every assignment, and nothing sets it back to false afterwards.
        /// </summary>
        private bool useDefaultCredentialsSetExplicitly;
        
        /// <summary>
        /// Reads the endpoint from application settings and assigns it through this class's Url
        /// property. base.Url is still unset at that moment, so the setter's local check on the old
        /// URL fails and credentials are not touched during this first assignment.
        /// </summary>
        public Service() {
            this.Url = global::WEBBL.Properties.Settings.Default.WEBBL_SecondLevelAuth_Service;
            // For a local endpoint (host localhost, port 1024 or above), default credentials are
            // switched on. The public setter marks them as the caller's choice, so the flag is
            // reset to false on the next line. That reset must stay after the assignment, or a
            // later move to a remote URL would never switch the credentials back off.
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                // Any other endpoint, including localhost on a port below 1024 or an empty
                // setting, counts as explicit. As a result, later Url changes on this instance
                // never alter UseDefaultCredentials.
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <summary>
        /// Hides the base Url so that changing the endpoint can undo credentials the constructor
        /// switched on only because the old endpoint was local.
        /// </summary>
        public new string Url {
            get {
                return base.Url;
            }
            set {
                // All three tests must hold: the current URL is local, no caller has assigned
                // credentials, and the new URL is not local. Example: constructed with localhost
                // on port 8080, then Url set to a remote host, so default credentials are switched
                // off first. If a caller assigned UseDefaultCredentials in between, or the new URL
                // is also local, nothing changes. base.Url is read here before it is overwritten
                // below, so the two statements cannot trade places.
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    // Writes the base property directly so the flag stays false; this class's
                    // setter would record the change as a caller's choice. Moving back to a local
                    // URL later does not switch the credentials on again, because this branch only
                    // ever turns them off.
                    base.UseDefaultCredentials = false;
                }
                // Reached in every case. When the first two tests pass, the new value is parsed
                // with System.Uri, and a non-empty string that is not an absolute URI throws
                // before this assignment happens.
                base.Url = value;
            }
        }
        
        /// <summary>
        /// Hides the base property so that any assignment, even of the value already in effect,
        /// marks the credentials as chosen by a caller. From then on the Url setter leaves them
        /// alone.
        /// </summary>
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <summary>
        /// Raised when an AuthenticateAsync call finishes, but only if a handler is attached at
        /// that moment. With no handler, the outcome, including any error, goes unreported.
        /// </summary>
        public event AuthenticateCompletedEventHandler AuthenticateCompleted;
        
        /// <summary>
        /// Raised when ActivateTokenAsync finishes, if a handler is attached.
        /// </summary>
        public event ActivateTokenCompletedEventHandler ActivateTokenCompleted;
        
        /// <summary>
        /// Raised when DeActivateTokenAsync finishes, if a handler is attached.
        /// </summary>
        public event DeActivateTokenCompletedEventHandler DeActivateTokenCompleted;
        
        /// <summary>
        /// Raised when EnableTokenAsync finishes, if a handler is attached.
        /// </summary>
        public event EnableTokenCompletedEventHandler EnableTokenCompleted;
        
        /// <summary>
        /// Raised when DisableTokenAsync finishes, if a handler is attached.
        /// </summary>
        public event DisableTokenCompletedEventHandler DisableTokenCompleted;
        
        /// <summary>
        /// Raised when CreateTokenAsync finishes, if a handler is attached.
        /// </summary>
        public event CreateTokenCompletedEventHandler CreateTokenCompleted;
        
        /// <summary>
        /// Raised when DeleteTokenAsync finishes, if a handler is attached.
        /// </summary>
        public event DeleteTokenCompletedEventHandler DeleteTokenCompleted;
        
        /// <summary>
        /// Raised when SynchronizeAsync finishes, if a handler is attached.
        /// </summary>
        public event SynchronizeCompletedEventHandler SynchronizeCompleted;
        
        /// <summary>
        /// Raised when UnLockTokenAsync finishes, if a handler is attached.
        /// </summary>
        public event UnLockTokenCompletedEventHandler UnLockTokenCompleted;
        
        /// <summary>
        /// Raised when CheckTokenAndAuthStatusAsync finishes, if a handler is attached.
        /// </summary>
        public event CheckTokenAndAuthStatusCompletedEventHandler CheckTokenAndAuthStatusCompleted;
        
        /// <summary>
        /// Raised when ReGenerateCipherAsync finishes, if a handler is attached.
        /// </summary>
        public event ReGenerateCipherCompletedEventHandler ReGenerateCipherCompleted;
        
        /// <summary>
        /// Raised when GenerateValidCipherAsync finishes, if a handler is attached.
        /// </summary>
        public event GenerateValidCipherCompletedEventHandler GenerateValidCipherCompleted;
        
        /// <summary>
        /// Raised when AuthenticateMAsync finishes, if a handler is attached.
        /// </summary>
        public event AuthenticateMCompletedEventHandler AuthenticateMCompleted;
        
        /// <summary>
        /// Raised when GenerateValidCipherMAsync finishes, if a handler is attached.
        /// </summary>
        public event GenerateValidCipherMCompletedEventHandler GenerateValidCipherMCompleted;
        
        /// <summary>
        /// Raised when UpdatePTNAsync finishes, if a handler is attached.
        /// </summary>
        public event UpdatePTNCompletedEventHandler UpdatePTNCompleted;
        
        /// <summary>
        /// Raised when ReturnGridSizeAsync finishes, if a handler is attached.
        /// </summary>
        public event ReturnGridSizeCompletedEventHandler ReturnGridSizeCompleted;
        
        /// <summary>
        /// Raised when AuthenticateNumericGridAsync finishes, if a handler is attached.
        /// </summary>
        public event AuthenticateNumericGridCompletedEventHandler AuthenticateNumericGridCompleted;
        
        /// <summary>
        /// Raised when SendCipherGridByAdminAsync finishes, if a handler is attached.
        /// </summary>
        public event SendCipherGridByAdminCompletedEventHandler SendCipherGridByAdminCompleted;
        
        /// <summary>
        /// Raised when GetRegenerateCoolingPeriodAsync finishes, if a handler is attached.
        /// </summary>
        public event GetRegenerateCoolingPeriodCompletedEventHandler GetRegenerateCoolingPeriodCompleted;
        
        /// <summary>
        /// Raised when the event-style GetTokenAndAuthStatusAsync finishes. It is not raised for
        /// the Begin/End pair.
        /// </summary>
        public event GetTokenAndAuthStatusCompletedEventHandler GetTokenAndAuthStatusCompleted;
        
        /// <summary>
        /// Raised when AuthenticateWithSSOParamsAsync finishes, if a handler is attached.
        /// </summary>
        public event AuthenticateWithSSOParamsCompletedEventHandler AuthenticateWithSSOParamsCompleted;
        
        /// <summary>
        /// Sends Authenticate and blocks the calling thread until the reply arrives. With the
        /// wrapped, literal document style set here, each parameter name becomes a child element
        /// name in the request, so renaming a parameter changes what the server receives. The
        /// action value in the attribute is sent as the SOAPAction header.
        /// </summary>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://auth.vendor.example/Authenticate", RequestNamespace="http://auth.vendor.example", ResponseNamespace="http://auth.vendor.example", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Authenticate(string userId, string groupId, string otp, bool isLoginLevel) {
            // Invoke looks up this method's metadata by the name string, so the string must equal
            // the method's own name, and the array must follow the parameter order. A SOAP fault
            // from the server surfaces as a SoapException, and transport failures as a
            // WebException.
            object[] results = this.Invoke("Authenticate", new object[] {
                        userId,
                        groupId,
                        otp,
                        isLoginLevel});
            // Index 0 holds the method's return value. Out or ref parameters would follow it, and
            // this operation has none.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Passes null as the user state, so handlers of AuthenticateCompleted see null in
        /// UserState and cannot tell concurrent calls apart.
        /// </summary>
        public void AuthenticateAsync(string userId, string groupId, string otp, bool isLoginLevel) {
            this.AuthenticateAsync(userId, groupId, otp, isLoginLevel, null);
        }
        
        /// <summary>
        /// Creates the callback on first use and then returns at once. The result reaches the
        /// caller only through AuthenticateCompleted. userState is handed back unchanged in the
        /// event arguments and is the key CancelAsync matches to find this call.
        /// </summary>
        public void AuthenticateAsync(string userId, string groupId, string otp, bool isLoginLevel, object userState) {
            if ((this.AuthenticateOperationCompleted == null)) {
                this.AuthenticateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAuthenticateOperationCompleted);
            }
            this.InvokeAsync("Authenticate", new object[] {
                        userId,
                        groupId,
                        otp,
                        isLoginLevel}, this.AuthenticateOperationCompleted, userState);
        }
        
        /// <summary>
        /// Runs when the base class reports completion, posted through the synchronization context
        /// captured when InvokeAsync was called; with no context, it runs on a thread-pool thread.
        /// Success, failure and cancellation all take this path, and handlers tell them apart by
        /// the Error and Cancelled values passed on.
        /// </summary>
        private void OnAuthenticateOperationCompleted(object arg) {
            if ((this.AuthenticateCompleted != null)) {
                // The base class supplies its completion data as InvokeCompletedEventArgs. This
                // step repackages Results, Error, Cancelled and UserState into the operation's own
                // argument type.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AuthenticateCompleted(this, new AuthenticateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Sends tokenId and vendorName and blocks for the string reply. DeActivateToken,
        /// EnableToken, DisableToken, DeleteToken and UnLockToken take the same two arguments and
        /// differ only in the operation name and action.
        /// </summary>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://auth.vendor.example/ActivateToken", RequestNamespace="http://auth.vendor.example", ResponseNamespace="http://auth.vendor.example", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ActivateToken(string tokenId, string vendorName) {
            // The two values go out as elements named tokenId and vendorName, in that order.
            object[] results = this.Invoke("ActivateToken", new object[] {
                        tokenId,
                        vendorName});
            return ((string)(results[0]));
        }
        
        public void ActivateTokenAsync(string tokenId, string vendorName) {
            this.ActivateTokenAsync(tokenId, vendorName, null);
        }
        
        /// <summary>
        /// Same event-style pattern as AuthenticateAsync: the callback is created once, the call
        /// returns immediately, and the result arrives in ActivateTokenCompleted.
        /// </summary>
        public void ActivateTokenAsync(string tokenId, string vendorName, object userState) {
            if ((this.ActivateTokenOperationCompleted == null)) {
                this.ActivateTokenOperationCompleted = new System.Threading.SendOrPostCallback(this.OnActivateTokenOperationCompleted);
            }
            this.InvokeAsync("ActivateToken", new object[] {
                        tokenId,
                        vendorName}, this.ActivateTokenOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards completion to ActivateTokenCompleted only when a handler exists.
        /// </summary>
        private void OnActivateTokenOperationCompleted(object arg) {
            if ((this.ActivateTokenCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ActivateTokenCompleted(this, new ActivateTokenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Blocking DeActivateToken call with the same two-string shape as ActivateToken.
        /// </summary>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://auth.vendor.example/DeActivateToken", RequestNamespace="http://auth.vendor.example", ResponseNamespace="http://auth.vendor.example", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DeActivateToken(string tokenId, string vendorName) {
            object[] results = this.Invoke("DeActivateToken", new object[] {
                        tokenId,
                        vendorName});
            return ((string)(results[0]));
        }
        
        public void DeActivateTokenAsync(string tokenId, string vendorName) {
            this.DeActivateTokenAsync(tokenId, vendorName, null);
        }
        
        /// <summary>
        /// Starts DeActivateToken without blocking; userState travels to DeActivateTokenCompleted
        /// unchanged.
        /// </summary>
        public void DeActivateTokenAsync(string tokenId, string vendorName, object userState) {
            if ((this.DeActivateTokenOperationCompleted == null)) {
                this.DeActivateTokenOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeActivateTokenOperationCompleted);
            }
            this.InvokeAsync("DeActivateToken", new object[] {
                        tokenId,
                        vendorName}, this.DeActivateTokenOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards completion to DeActivateTokenCompleted, wrapping the base results.
        /// </summary>
        private void OnDeActivateTokenOperationCompleted(object arg) {
            if ((this.DeActivateTokenCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeActivateTokenCompleted(this, new DeActivateTokenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Blocking EnableToken call; the reply is returned as the string the server sent, with no
        /// interpretation here.
        /// </summary>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://auth.vendor.example/EnableToken", RequestNamespace="http://auth.vendor.example", ResponseNamespace="http://auth.vendor.example", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string EnableToken(string tokenId, string vendorName) {
            object[] results = this.Invoke("EnableToken", new object[] {
                        tokenId,
                        vendorName});
            return ((string)(results[0]));
        }
        
        public void EnableTokenAsync(string tokenId, string vendorName) {
            this.EnableTokenAsync(tokenId, vendorName, null);
        }
        
        /// <summary>
        /// Starts EnableToken without blocking and returns immediately.
        /// </summary>
        public void EnableTokenAsync(string tokenId, string vendorName, object userState) {
            if ((this.EnableTokenOperationCompleted == null)) {
                this.EnableTokenOperationCompleted = new System.Threading.SendOrPostCallback(this.OnEnableTokenOperationCompleted);
            }
            this.InvokeAsync("EnableToken", new object[] {
                        tokenId,
                        vendorName}, this.EnableTokenOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards completion to EnableTokenCompleted only when a handler exists.
        /// </summary>
        private void OnEnableTokenOperationCompleted(object arg) {
            if ((this.EnableTokenCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.EnableTokenCompleted(this, new EnableTokenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Blocking DisableToken call with the two-string argument shape.
        /// </summary>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://auth.vendor.example/DisableToken", RequestNamespace="http://auth.vendor.example", ResponseNamespace="http://auth.vendor.example", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DisableToken(string tokenId, string vendorName) {
            object[] results = this.Invoke("DisableToken", new object[] {
                        tokenId,
                        vendorName});
            return ((string)(results[0]));
        }
        
        public void DisableTokenAsync(string tokenId, string vendorName) {
            this.DisableTokenAsync(tokenId, vendorName, null);
        }
        
        /// <summary>
        /// Starts DisableToken without blocking; the outcome arrives in DisableTokenCompleted.
        /// </summary>
        public void DisableTokenAsync(string tokenId, string vendorName, object userState) {
            if ((this.DisableTokenOperationCompleted == null)) {
                this.DisableTokenOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDisableTokenOperationCompleted);
            }
            this.InvokeAsync("DisableToken", new object[] {
                        tokenId,
                        vendorName}, this.DisableTokenOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards completion to DisableTokenCompleted, wrapping the base results.
        /// </summary>
        private void OnDisableTokenOperationCompleted(object arg) {
            if ((this.DisableTokenCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DisableTokenCompleted(this, new DisableTokenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Sends seven strings and blocks for the reply. expiryDtTime travels as plain text, so its
        /// format is whatever the caller builds; nothing here converts or checks it. Because all
        /// seven arguments share one type, swapping two at a call site compiles without complaint
        /// and sends the wrong values.
        /// </summary>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://auth.vendor.example/CreateToken", RequestNamespace="http://auth.vendor.example", ResponseNamespace="http://auth.vendor.example", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CreateToken(string applicationType, string otpEngineId, string deliveryChannel, string deliveryChannelType, string deliveryChannelAddr, string tokenName, string expiryDtTime) {
            // The array order must match the parameter list exactly. With wrapped parameters, each
            // value is written under its parameter's name in this sequence.
            object[] results = this.Invoke("CreateToken", new object[] {
                        applicationType,
                        otpEngineId,
                        deliveryChannel,
                        deliveryChannelType,
                        deliveryChannelAddr,
                        tokenName,
                        expiryDtTime});
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Passes null as the user state and otherwise forwards all seven arguments in order.
        /// </summary>
        public void CreateTokenAsync(string applicationType, string otpEngineId, string deliveryChannel, string deliveryChannelType, string deliveryChannelAddr, string tokenName, string expiryDtTime) {
            this.CreateTokenAsync(applicationType, otpEngineId, deliveryChannel, deliveryChannelType, deliveryChannelAddr, tokenName, expiryDtTime, null);
        }
        
        /// <summary>
        /// Creates the callback on first use and starts the call with the same seven values in the
        /// same order as the blocking method.
        /// </summary>
        public void CreateTokenAsync(string applicationType, string otpEngineId, string deliveryChannel, string deliveryChannelType, string deliveryChannelAddr, string tokenName, string expiryDtTime, object userState) {
            if ((this.CreateTokenOperationCompleted == null)) {
                this.CreateTokenOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCreateTokenOperationCompleted);
            }
            this.InvokeAsync("CreateToken", new object[] {
                        applicationType,
                        otpEngineId,
                        deliveryChannel,
                        deliveryChannelType,
                        deliveryChannelAddr,
                        tokenName,
                        expiryDtTime}, this.CreateTokenOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards completion to CreateTokenCompleted only when a handler exists.
        /// </summary>
        private void OnCreateTokenOperationCompleted(object arg) {
            if ((this.CreateTokenCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CreateTokenCompleted(this, new CreateTokenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Blocking DeleteToken call with the two-string tokenId and vendorName shape.
        /// </summary>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://auth.vendor.example/DeleteToken", RequestNamespace="http://auth.vendor.example", ResponseNamespace="http://auth.vendor.example", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DeleteToken(string tokenId, string vendorName) {
            object[] results = this.Invoke("DeleteToken", new object[] {
                        tokenId,
                        vendorName});
            return ((string)(results[0]));
        }
        
        public void DeleteTokenAsync(string tokenId, string vendorName) {
            this.DeleteTokenAsync(tokenId, vendorName, null);
        }
        
        /// <summary>
        /// Starts DeleteToken without blocking; userState identifies the call for CancelAsync.
        /// </summary>
        public void DeleteTokenAsync(string tokenId, string vendorName, object userState) {
            if ((this.DeleteTokenOperationCompleted == null)) {
                this.DeleteTokenOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteTokenOperationCompleted);
            }
            this.InvokeAsync("DeleteToken", new object[] {
                        tokenId,
                        vendorName}, this.DeleteTokenOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards completion to DeleteTokenCompleted, wrapping the base results.
        /// </summary>
        private void OnDeleteTokenOperationCompleted(object arg) {
            if ((this.DeleteTokenCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeleteTokenCompleted(this, new DeleteTokenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Sends two one-time values along with the user and group and blocks for the reply. otp1
        /// and otp2 are written in that order under their own element names, so exchanging them at
        /// a call site changes the request.
        /// </summary>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://auth.vendor.example/Synchronize", RequestNamespace="http://auth.vendor.example", ResponseNamespace="http://auth.vendor.example", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Synchronize(string userId, string groupId, string otp1, string otp2) {
            object[] results = this.Invoke("Synchronize", new object[] {
                        userId,
                        groupId,
                        otp1,
                        otp2});
            return ((string)(results[0]));
        }
        
        public void SynchronizeAsync(string userId, string groupId, string otp1, string otp2) {
            this.SynchronizeAsync(userId, groupId, otp1, otp2, null);
        }
        
        /// <summary>
        /// Starts Synchronize without blocking; the outcome arrives in SynchronizeCompleted.
        /// </summary>
        public void SynchronizeAsync(string userId, string groupId, string otp1, string otp2, object userState) {
            if ((this.SynchronizeOperationCompleted == null)) {
                this.SynchronizeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSynchronizeOperationCompleted);
            }
            this.InvokeAsync("Synchronize", new object[] {
                        userId,
                        groupId,
                        otp1,
                        otp2}, this.SynchronizeOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards completion to SynchronizeCompleted only when a handler exists.
        /// </summary>
        private void OnSynchronizeOperationCompleted(object arg) {
            if ((this.SynchronizeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SynchronizeCompleted(this, new SynchronizeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Blocking UnLockToken call with the two-string argument shape.
        /// </summary>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://auth.vendor.example/UnLockToken", RequestNamespace="http://auth.vendor.example", ResponseNamespace="http://auth.vendor.example", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string UnLockToken(string tokenId, string vendorName) {
            object[] results = this.Invoke("UnLockToken", new object[] {
                        tokenId,
                        vendorName});
            return ((string)(results[0]));
        }
        
        public void UnLockTokenAsync(string tokenId, string vendorName) {
            this.UnLockTokenAsync(tokenId, vendorName, null);
        }
        
        /// <summary>
        /// Starts UnLockToken without blocking and returns immediately.
        /// </summary>
        public void UnLockTokenAsync(string tokenId, string vendorName, object userState) {
            if ((this.UnLockTokenOperationCompleted == null)) {
                this.UnLockTokenOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUnLockTokenOperationCompleted);
            }
            this.InvokeAsync("UnLockToken", new object[] {
                        tokenId,
                        vendorName}, this.UnLockTokenOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards completion to UnLockTokenCompleted, wrapping the base results.
        /// </summary>
        private void OnUnLockTokenOperationCompleted(object arg) {
            if ((this.UnLockTokenCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UnLockTokenCompleted(this, new UnLockTokenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// productId is an int and is serialized as an XML integer; the user and group travel as
        /// strings. GetTokenAndAuthStatus below takes the same three arguments under a different
        /// operation name.
        /// </summary>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://auth.vendor.example/CheckTokenAndAuthStatus", RequestNamespace="http://auth.vendor.example", ResponseNamespace="http://auth.vendor.example", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CheckTokenAndAuthStatus(string userId, string groupId, int productId) {
            object[] results = this.Invoke("CheckTokenAndAuthStatus", new object[] {
                        userId,
                        groupId,
                        productId});
            return ((string)(results[0]));
        }
        
        public void CheckTokenAndAuthStatusAsync(string userId, string groupId, int productId) {
            this.CheckTokenAndAuthStatusAsync(userId, groupId, productId, null);
        }
        
        /// <summary>
        /// Starts CheckTokenAndAuthStatus without blocking; the outcome arrives in
        /// CheckTokenAndAuthStatusCompleted.
        /// </summary>
        public void CheckTokenAndAuthStatusAsync(string userId, string groupId, int productId, object userState) {
            if ((this.CheckTokenAndAuthStatusOperationCompleted == null)) {
                this.CheckTokenAndAuthStatusOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCheckTokenAndAuthStatusOperationCompleted);
            }
            this.InvokeAsync("CheckTokenAndAuthStatus", new object[] {
                        userId,
                        groupId,
                        productId}, this.CheckTokenAndAuthStatusOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards completion to CheckTokenAndAuthStatusCompleted only when a handler exists.
        /// </summary>
        private void OnCheckTokenAndAuthStatusOperationCompleted(object arg) {
            if ((this.CheckTokenAndAuthStatusCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CheckTokenAndAuthStatusCompleted(this, new CheckTokenAndAuthStatusCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The third element is named ProdScreenId with a capital P, because element names follow
        /// parameter names exactly as spelled, including case.
        /// </summary>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://auth.vendor.example/ReGenerateCipher", RequestNamespace="http://auth.vendor.example", ResponseNamespace="http://auth.vendor.example", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ReGenerateCipher(string userId, string groupId, string ProdScreenId) {
            object[] results = this.Invoke("ReGenerateCipher", new object[] {
                        userId,
                        groupId,
                        ProdScreenId});
            return ((string)(results[0]));
        }
        
        public void ReGenerateCipherAsync(string userId, string groupId, string ProdScreenId) {
            this.ReGenerateCipherAsync(userId, groupId, ProdScreenId, null);
        }
        
        /// <summary>
        /// Starts ReGenerateCipher without blocking; userState comes back in the event arguments.
        /// </summary>
        public void ReGenerateCipherAsync(string userId, string groupId, string ProdScreenId, object userState) {
            if ((this.ReGenerateCipherOperationCompleted == null)) {
                this.ReGenerateCipherOperationCompleted = new System.Threading.SendOrPostCallback(this.OnReGenerateCipherOperationCompleted);
            }
            this.InvokeAsync("ReGenerateCipher", new object[] {
                        userId,
                        groupId,
                        ProdScreenId}, this.ReGenerateCipherOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards completion to ReGenerateCipherCompleted, wrapping the base results.
        /// </summary>
        private void OnReGenerateCipherOperationCompleted(object arg) {
            if ((this.ReGenerateCipherCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ReGenerateCipherCompleted(this, new ReGenerateCipherCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// iMode is passed through as an int. No range check happens on this side, so any value the
        /// caller supplies is sent.
        /// </summary>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://auth.vendor.example/GenerateValidCipher", RequestNamespace="http://auth.vendor.example", ResponseNamespace="http://auth.vendor.example", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GenerateValidCipher(string userId, string groupId, int iMode) {
            object[] results = this.Invoke("GenerateValidCipher", new object[] {
                        userId,
                        groupId,
                        iMode});
            return ((string)(results[0]));
        }
        
        public void GenerateValidCipherAsync(string userId, string groupId, int iMode) {
            this.GenerateValidCipherAsync(userId, groupId, iMode, null);
        }
        
        /// <summary>
        /// Starts GenerateValidCipher without blocking and returns immediately.
        /// </summary>
        public void GenerateValidCipherAsync(string userId, string groupId, int iMode, object userState) {
            if ((this.GenerateValidCipherOperationCompleted == null)) {
                this.GenerateValidCipherOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGenerateValidCipherOperationCompleted);
            }
            this.InvokeAsync("GenerateValidCipher", new object[] {
                        userId,
                        groupId,
                        iMode}, this.GenerateValidCipherOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards completion to GenerateValidCipherCompleted only when a handler exists.
        /// </summary>
        private void OnGenerateValidCipherOperationCompleted(object arg) {
            if ((this.GenerateValidCipherCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GenerateValidCipherCompleted(this, new GenerateValidCipherCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Shares its first three arguments with Authenticate but sends an int iMode in place of
        /// the bool isLoginLevel. The two operations have separate names and actions.
        /// </summary>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://auth.vendor.example/AuthenticateM", RequestNamespace="http://auth.vendor.example", ResponseNamespace="http://auth.vendor.example", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string AuthenticateM(string userId, string groupId, string otp, int iMode) {
            object[] results = this.Invoke("AuthenticateM", new object[] {
                        userId,
                        groupId,
                        otp,
                        iMode});
            return ((string)(results[0]));
        }
        
        public void AuthenticateMAsync(string userId, string groupId, string otp, int iMode) {
            this.AuthenticateMAsync(userId, groupId, otp, iMode, null);
        }
        
        /// <summary>
        /// Starts AuthenticateM without blocking; the result arrives in AuthenticateMCompleted.
        /// </summary>
        public void AuthenticateMAsync(string userId, string groupId, string otp, int iMode, object userState) {
            if ((this.AuthenticateMOperationCompleted == null)) {
                this.AuthenticateMOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAuthenticateMOperationCompleted);
            }
            this.InvokeAsync("AuthenticateM", new object[] {
                        userId,
                        groupId,
                        otp,
                        iMode}, this.AuthenticateMOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards completion to AuthenticateMCompleted, wrapping the base results.
        /// </summary>
        private void OnAuthenticateMOperationCompleted(object arg) {
            if ((this.AuthenticateMCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AuthenticateMCompleted(this, new AuthenticateMCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Sends only the user and group, under the GenerateValidCipherM operation name, and blocks
        /// for the string reply.
        /// </summary>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://auth.vendor.example/GenerateValidCipherM", RequestNamespace="http://auth.vendor.example", ResponseNamespace="http://auth.vendor.example", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GenerateValidCipherM(string userId, string groupId) {
            object[] results = this.Invoke("GenerateValidCipherM", new object[] {
                        userId,
                        groupId});
            return ((string)(results[0]));
        }
        
        public void GenerateValidCipherMAsync(string userId, string groupId) {
            this.GenerateValidCipherMAsync(userId, groupId, null);
        }
        
        /// <summary>
        /// Starts GenerateValidCipherM without blocking and returns immediately.
        /// </summary>
        public void GenerateValidCipherMAsync(string userId, string groupId, object userState) {
            if ((this.GenerateValidCipherMOperationCompleted == null)) {
                this.GenerateValidCipherMOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGenerateValidCipherMOperationCompleted);
            }
            this.InvokeAsync("GenerateValidCipherM", new object[] {
                        userId,
                        groupId}, this.GenerateValidCipherMOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards completion to GenerateValidCipherMCompleted only when a handler exists.
        /// </summary>
        private void OnGenerateValidCipherMOperationCompleted(object arg) {
            if ((this.GenerateValidCipherMCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GenerateValidCipherMCompleted(this, new GenerateValidCipherMCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Sends four strings and an int AdminUpdate. The element names PTN and NewPTN are
        /// case-sensitive, and AdminUpdate is serialized as an integer, not a boolean, so callers
        /// pass a number.
        /// </summary>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://auth.vendor.example/UpdatePTN", RequestNamespace="http://auth.vendor.example", ResponseNamespace="http://auth.vendor.example", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string UpdatePTN(string userId, string groupId, string PTN, string NewPTN, int AdminUpdate) {
            // PTN comes before NewPTN in the array, matching the parameter order. Swapping them
            // would send the values under each other's element names.
            object[] results = this.Invoke("UpdatePTN", new object[] {
                        userId,
                        groupId,
                        PTN,
                        NewPTN,
                        AdminUpdate});
            return ((string)(results[0]));
        }
        
        public void UpdatePTNAsync(string userId, string groupId, string PTN, string NewPTN, int AdminUpdate) {
            this.UpdatePTNAsync(userId, groupId, PTN, NewPTN, AdminUpdate, null);
        }
        
        /// <summary>
        /// Starts UpdatePTN without blocking; all five values are sent in the same order as the
        /// blocking call.
        /// </summary>
        public void UpdatePTNAsync(string userId, string groupId, string PTN, string NewPTN, int AdminUpdate, object userState) {
            if ((this.UpdatePTNOperationCompleted == null)) {
                this.UpdatePTNOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdatePTNOperationCompleted);
            }
            this.InvokeAsync("UpdatePTN", new object[] {
                        userId,
                        groupId,
                        PTN,
                        NewPTN,
                        AdminUpdate}, this.UpdatePTNOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards completion to UpdatePTNCompleted, wrapping the base results.
        /// </summary>
        private void OnUpdatePTNOperationCompleted(object arg) {
            if ((this.UpdatePTNCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdatePTNCompleted(this, new UpdatePTNCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Takes no arguments, so the request body is an empty wrapper element. The reply is
        /// returned as a string, and any conversion to a number is left to the caller.
        /// </summary>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://auth.vendor.example/ReturnGridSize", RequestNamespace="http://auth.vendor.example", ResponseNamespace="http://auth.vendor.example", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ReturnGridSize() {
            // An empty array, not null, because the operation has no parameters.
            object[] results = this.Invoke("ReturnGridSize", new object[0]);
            return ((string)(results[0]));
        }
        
        public void ReturnGridSizeAsync() {
            this.ReturnGridSizeAsync(null);
        }
        
        /// <summary>
        /// Starts ReturnGridSize without blocking, with an empty argument array as in the blocking
        /// call.
        /// </summary>
        public void ReturnGridSizeAsync(object userState) {
            if ((this.ReturnGridSizeOperationCompleted == null)) {
                this.ReturnGridSizeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnReturnGridSizeOperationCompleted);
            }
            this.InvokeAsync("ReturnGridSize", new object[0], this.ReturnGridSizeOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards completion to ReturnGridSizeCompleted only when a handler exists.
        /// </summary>
        private void OnReturnGridSizeOperationCompleted(object arg) {
            if ((this.ReturnGridSizeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ReturnGridSizeCompleted(this, new ReturnGridSizeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Adds strChallenge after the one-time value. The four strings are written in parameter
        /// order under their own names.
        /// </summary>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://auth.vendor.example/AuthenticateNumericGrid", RequestNamespace="http://auth.vendor.example", ResponseNamespace="http://auth.vendor.example", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string AuthenticateNumericGrid(string userId, string groupId, string otp, string strChallenge) {
            object[] results = this.Invoke("AuthenticateNumericGrid", new object[] {
                        userId,
                        groupId,
                        otp,
                        strChallenge});
            return ((string)(results[0]));
        }
        
        public void AuthenticateNumericGridAsync(string userId, string groupId, string otp, string strChallenge) {
            this.AuthenticateNumericGridAsync(userId, groupId, otp, strChallenge, null);
        }
        
        /// <summary>
        /// Starts AuthenticateNumericGrid without blocking and returns immediately.
        /// </summary>
        public void AuthenticateNumericGridAsync(string userId, string groupId, string otp, string strChallenge, object userState) {
            if ((this.AuthenticateNumericGridOperationCompleted == null)) {
                this.AuthenticateNumericGridOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAuthenticateNumericGridOperationCompleted);
            }
            this.InvokeAsync("AuthenticateNumericGrid", new object[] {
                        userId,
                        groupId,
                        otp,
                        strChallenge}, this.AuthenticateNumericGridOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards completion to AuthenticateNumericGridCompleted, wrapping the base results.
        /// </summary>
        private void OnAuthenticateNumericGridOperationCompleted(object arg) {
            if ((this.AuthenticateNumericGridCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AuthenticateNumericGridCompleted(this, new AuthenticateNumericGridCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Sends one string as-is. Any structure inside strUserDetails is built by the caller and
        /// is not checked or escaped beyond normal XML serialization.
        /// </summary>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://auth.vendor.example/SendCipherGridByAdmin", RequestNamespace="http://auth.vendor.example", ResponseNamespace="http://auth.vendor.example", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SendCipherGridByAdmin(string strUserDetails) {
            object[] results = this.Invoke("SendCipherGridByAdmin", new object[] {
                        strUserDetails});
            return ((string)(results[0]));
        }
        
        public void SendCipherGridByAdminAsync(string strUserDetails) {
            this.SendCipherGridByAdminAsync(strUserDetails, null);
        }
        
        /// <summary>
        /// Starts SendCipherGridByAdmin without blocking; the outcome arrives in
        /// SendCipherGridByAdminCompleted.
        /// </summary>
        public void SendCipherGridByAdminAsync(string strUserDetails, object userState) {
            if ((this.SendCipherGridByAdminOperationCompleted == null)) {
                this.SendCipherGridByAdminOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendCipherGridByAdminOperationCompleted);
            }
            this.InvokeAsync("SendCipherGridByAdmin", new object[] {
                        strUserDetails}, this.SendCipherGridByAdminOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards completion to SendCipherGridByAdminCompleted only when a handler exists.
        /// </summary>
        private void OnSendCipherGridByAdminOperationCompleted(object arg) {
            if ((this.SendCipherGridByAdminCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendCipherGridByAdminCompleted(this, new SendCipherGridByAdminCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Takes no arguments and returns the server's reply as a string. Parsing it into a
        /// duration or count is up to the caller.
        /// </summary>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://auth.vendor.example/GetRegenerateCoolingPeriod", RequestNamespace="http://auth.vendor.example", ResponseNamespace="http://auth.vendor.example", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetRegenerateCoolingPeriod() {
            object[] results = this.Invoke("GetRegenerateCoolingPeriod", new object[0]);
            return ((string)(results[0]));
        }
        
        public void GetRegenerateCoolingPeriodAsync() {
            this.GetRegenerateCoolingPeriodAsync(null);
        }
        
        /// <summary>
        /// Starts GetRegenerateCoolingPeriod without blocking, with an empty argument array.
        /// </summary>
        public void GetRegenerateCoolingPeriodAsync(object userState) {
            if ((this.GetRegenerateCoolingPeriodOperationCompleted == null)) {
                this.GetRegenerateCoolingPeriodOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetRegenerateCoolingPeriodOperationCompleted);
            }
            this.InvokeAsync("GetRegenerateCoolingPeriod", new object[0], this.GetRegenerateCoolingPeriodOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards completion to GetRegenerateCoolingPeriodCompleted, wrapping the base results.
        /// </summary>
        private void OnGetRegenerateCoolingPeriodOperationCompleted(object arg) {
            if ((this.GetRegenerateCoolingPeriodCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetRegenerateCoolingPeriodCompleted(this, new GetRegenerateCoolingPeriodCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Same three arguments as CheckTokenAndAuthStatus under a different operation name. This
        /// is the only operation here that also has a Begin/End pair.
        /// </summary>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://auth.vendor.example/GetTokenAndAuthStatus", RequestNamespace="http://auth.vendor.example", ResponseNamespace="http://auth.vendor.example", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetTokenAndAuthStatus(string userId, string groupId, int productId) {
            object[] results = this.Invoke("GetTokenAndAuthStatus", new object[] {
                        userId,
                        groupId,
                        productId});
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Starts the call in the IAsyncResult style and returns at once. The callback is not
        /// routed through the synchronization context that the event-style overloads use. The
        /// caller must pass the returned IAsyncResult to EndGetTokenAndAuthStatus to obtain the
        /// reply or any failure.
        /// </summary>
        public System.IAsyncResult BeginGetTokenAndAuthStatus(string userId, string groupId, int productId, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetTokenAndAuthStatus", new object[] {
                        userId,
                        groupId,
                        productId}, callback, asyncState);
        }
        
        /// <summary>
        /// Blocks until the call started by BeginGetTokenAndAuthStatus finishes. It then throws the
        /// failure, if there was one, or returns element 0 as the string reply.
        /// </summary>
        public string EndGetTokenAndAuthStatus(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        public void GetTokenAndAuthStatusAsync(string userId, string groupId, int productId) {
            this.GetTokenAndAuthStatusAsync(userId, groupId, productId, null);
        }
        
        /// <summary>
        /// Event-style start for the same operation; it is independent of the Begin/End pair and
        /// reports through GetTokenAndAuthStatusCompleted.
        /// </summary>
        public void GetTokenAndAuthStatusAsync(string userId, string groupId, int productId, object userState) {
            if ((this.GetTokenAndAuthStatusOperationCompleted == null)) {
                this.GetTokenAndAuthStatusOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetTokenAndAuthStatusOperationCompleted);
            }
            this.InvokeAsync("GetTokenAndAuthStatus", new object[] {
                        userId,
                        groupId,
                        productId}, this.GetTokenAndAuthStatusOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards completion to GetTokenAndAuthStatusCompleted only when a handler exists.
        /// </summary>
        private void OnGetTokenAndAuthStatusOperationCompleted(object arg) {
            if ((this.GetTokenAndAuthStatusCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetTokenAndAuthStatusCompleted(this, new GetTokenAndAuthStatusCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Extends the Authenticate arguments with a second bool and two strings, seven values in
        /// all. The element names APPId and InstanceId keep their exact casing, and both bools are
        /// serialized as XML booleans.
        /// </summary>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://auth.vendor.example/AuthenticateWithSSOParams", RequestNamespace="http://auth.vendor.example", ResponseNamespace="http://auth.vendor.example", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string AuthenticateWithSSOParams(string userId, string groupId, string otp, bool isLoginLevel, bool isSSOEnabledUser, string APPId, string InstanceId) {
            // The order here must track the parameter list; the two adjacent bools are easy to
            // swap without any compile error.
            object[] results = this.Invoke("AuthenticateWithSSOParams", new object[] {
                        userId,
                        groupId,
                        otp,
                        isLoginLevel,
                        isSSOEnabledUser,
                        APPId,
                        InstanceId});
            return ((string)(results[0]));
        }
        
        public void AuthenticateWithSSOParamsAsync(string userId, string groupId, string otp, bool isLoginLevel, bool isSSOEnabledUser, string APPId, string InstanceId) {
            this.AuthenticateWithSSOParamsAsync(userId, groupId, otp, isLoginLevel, isSSOEnabledUser, APPId, InstanceId, null);
        }
        
        /// <summary>
        /// Starts AuthenticateWithSSOParams without blocking, passing the same seven values in the
        /// same order as the blocking call.
        /// </summary>
        public void AuthenticateWithSSOParamsAsync(string userId, string groupId, string otp, bool isLoginLevel, bool isSSOEnabledUser, string APPId, string InstanceId, object userState) {
            if ((this.AuthenticateWithSSOParamsOperationCompleted == null)) {
                this.AuthenticateWithSSOParamsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAuthenticateWithSSOParamsOperationCompleted);
            }
            this.InvokeAsync("AuthenticateWithSSOParams", new object[] {
                        userId,
                        groupId,
                        otp,
                        isLoginLevel,
                        isSSOEnabledUser,
                        APPId,
                        InstanceId}, this.AuthenticateWithSSOParamsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards completion to AuthenticateWithSSOParamsCompleted, wrapping the base results.
        /// </summary>
        private void OnAuthenticateWithSSOParamsOperationCompleted(object arg) {
            if ((this.AuthenticateWithSSOParamsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AuthenticateWithSSOParamsCompleted(this, new AuthenticateWithSSOParamsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Hides the base method only to pass the call on. The base class looks for a pending
        /// InvokeAsync call whose userState equals the argument, and that call then completes with
        /// Cancelled set in its event arguments.
        /// </summary>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        /// <summary>
        /// Decides whether a URL counts as local for the credentials logic. It returns true only
        /// when the host is localhost, compared without regard to case, and the port is 1024 or
        /// higher. Examples: localhost on port 8080 gives true; localhost over http with no port
        /// written uses port 80 and gives false; a loopback IP address on port 8080 gives false,
        /// because only the host name is compared.
        /// </summary>
        private bool IsLocalFileSystemWebService(string url) {
            // Null or empty counts as not local. This is the case the constructor's first Url
            // assignment meets, since base.Url has not been set yet.
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            // The Uri constructor throws UriFormatException for a relative or malformed string, so
            // such input reaches the caller as an exception rather than false.
            System.Uri wsUri = new System.Uri(url);
            // When the URL names no port, Port reports the scheme's default (80 for http, 443 for
            // https), so a localhost URL passes only with an explicit port of 1024 or more.
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
}
