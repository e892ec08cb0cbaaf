namespace WEBBL.ALNETROService {
    
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4161.0")]
    public delegate void AddHoldCompletedEventHandler(object sender, AddHoldCompletedEventArgs e);
    
    /// <summary>
    /// SOAP client of the ING depository's OSTDEBOSWSI service: account balance (holding view),
    /// add hold and release hold, each sending one request string and answering one string.
    /// The address is set by the caller (Url).
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4161.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Web.Services.WebServiceBindingAttribute(Name="OSTDEBOSWSIServiceSoapBinding", Namespace="http://ws.ostdebos.example/")]
    public partial class OSTDEBOSWSIService : global::System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public OSTDEBOSWSIService() {
        }
        
        /// <remarks/>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.ostdebos.example/InquireAccountBalance", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: global::System.Xml.Serialization.XmlElementAttribute("InquireAccountBalanceResponse", Namespace="http://ws.ostdebos.example/")]
        public InquireAccountBalanceResponse InquireAccountBalance([global::System.Xml.Serialization.XmlElementAttribute("InquireAccountBalance", Namespace="http://ws.ostdebos.example/")] InquireAccountBalance InquireAccountBalance1) {
            object[] results = this.Invoke("InquireAccountBalance", new object[] {
                        InquireAccountBalance1});
            return ((InquireAccountBalanceResponse)(results[0]));
        }
        
        /// <remarks/>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.ostdebos.example/AddHold", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: global::System.Xml.Serialization.XmlElementAttribute("AddHoldResponse", Namespace="http://ws.ostdebos.example/")]
        public AddHoldResponse AddHold([global::System.Xml.Serialization.XmlElementAttribute("AddHold", Namespace="http://ws.ostdebos.example/")] AddHold AddHold1) {
            object[] results = this.Invoke("AddHold", new object[] {
                        AddHold1});
            return ((AddHoldResponse)(results[0]));
        }
        
        /// <remarks/>
        [global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.ostdebos.example/ReleaseHold", Use=global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=global::System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: global::System.Xml.Serialization.XmlElementAttribute("ReleaseHoldResponse", Namespace="http://ws.ostdebos.example/")]
        public ReleaseHoldResponse ReleaseHold([global::System.Xml.Serialization.XmlElementAttribute("ReleaseHold", Namespace="http://ws.ostdebos.example/")] ReleaseHold ReleaseHold1) {
            object[] results = this.Invoke("ReleaseHold", new object[] {
                        ReleaseHold1});
            return ((ReleaseHoldResponse)(results[0]));
        }
    }
    
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4161.0")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.ostdebos.example/")]
    public partial class InquireAccountBalance {
        
        private string acctBalReqField;
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlElementAttribute(Form=global::System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string acctBalReq {
            get {
                return this.acctBalReqField;
            }
            set {
                this.acctBalReqField = value;
            }
        }
    }
    
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4161.0")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.ostdebos.example/")]
    public partial class InquireAccountBalanceResponse {
        
        private string returnField;
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlElementAttribute(Form=global::System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string @return {
            get {
                return this.returnField;
            }
            set {
                this.returnField = value;
            }
        }
    }
    
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4161.0")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.ostdebos.example/")]
    public partial class AddHold {
        
        private string addHoldReqField;
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlElementAttribute(Form=global::System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string addHoldReq {
            get {
                return this.addHoldReqField;
            }
            set {
                this.addHoldReqField = value;
            }
        }
    }
    
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4161.0")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.ostdebos.example/")]
    public partial class AddHoldResponse {
        
        private string returnField;
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlElementAttribute(Form=global::System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string @return {
            get {
                return this.returnField;
            }
            set {
                this.returnField = value;
            }
        }
    }
    
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4161.0")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.ostdebos.example/")]
    public partial class ReleaseHold {
        
        private string releaseHoldReqField;
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlElementAttribute(Form=global::System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string releaseHoldReq {
            get {
                return this.releaseHoldReqField;
            }
            set {
                this.releaseHoldReqField = value;
            }
        }
    }
    
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4161.0")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.ostdebos.example/")]
    public partial class ReleaseHoldResponse {
        
        private string returnField;
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlElementAttribute(Form=global::System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string @return {
            get {
                return this.returnField;
            }
            set {
                this.returnField = value;
            }
        }
    }
    
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4161.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class AddHoldCompletedEventArgs : global::System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal AddHoldCompletedEventArgs(object[] results, global::System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public AddHoldResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((AddHoldResponse)(this.results[0]));
            }
        }
    }
}
