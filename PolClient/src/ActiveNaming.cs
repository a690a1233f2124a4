/*
 * Calls a remote SOAP service in the "PageBox" namespace that reports which service instances
 * exist and what key range each one serves. Every operation has two forms: a blocking call, and a
 * Begin/End pair. For the pair, the IAsyncResult returned by Begin must be passed to End to
 * collect the result or the remote fault. Each form packs its arguments into an object array in
 * the declared parameter order and casts element 0 of the reply to the return type. SmartProxy
 * uses only GetCandidate, after building the endpoint address itself.
 */
using System.Diagnostics;
using System.Xml.Serialization;
using System;
using System.Web.Services.Protocols;
using System.Web.Services;
namespace PolClient {
    /// <summary>
    /// The binding name and namespace must match the service description, so that SOAP action
    /// headers and element namespaces are what the server expects.
    /// </summary>
    [
    System.Web.Services.WebServiceBindingAttribute(Name="ActiveNamingSoap", Namespace="PageBox")]
    public class ActiveNaming: System.Web.Services.Protocols.SoapHttpClientProtocol {
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public ActiveNaming (string url) {
            this.Url = url;
        }
        [
        System.Diagnostics.DebuggerStepThroughAttribute(),
        System.Web.Services.Protocols.SoapDocumentMethodAttribute("PageBox/GetCandidate", RequestNamespace="PageBox", ResponseNamespace="PageBox", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return:System.Xml.Serialization.XmlArrayItemAttribute("Candidate", IsNullable=true)]
        public Candidate[] GetCandidate (string repository_URL, string WebService_archive, string WebService_name)
        {
            // In the wrapped document style the three values travel as child elements of one
            // request element named after the operation, so the array order must match the
            // parameter order.
            object[] results = this.Invoke("GetCandidate", new object[3] { repository_URL, WebService_archive, WebService_name });
            // The reply holds one element per Candidate; because items are declared nullable, an
            // entry in the returned array can be null.
            return ((Candidate[])(results[0]));
        }
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.IAsyncResult BeginGetCandidate (string repository_URL, string WebService_archive, string WebService_name, System.AsyncCallback callback, object asyncState)
        {
            // Returns at once while the request runs in the background; callback, if given, fires
            // when it completes.
            return this.BeginInvoke("GetCandidate", new object[3] { repository_URL, WebService_archive, WebService_name }, callback, asyncState);
        }
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public Candidate[] EndGetCandidate (System.IAsyncResult asyncResult)
        {
            // EndInvoke rethrows any fault raised during the call, so errors surface here rather
            // than in BeginGetCandidate.
            object[] results = this.EndInvoke(asyncResult);
            return ((Candidate[])(results[0]));
        }
        [
        System.Diagnostics.DebuggerStepThroughAttribute(),
        System.Web.Services.Protocols.SoapDocumentMethodAttribute("PageBox/SetKeyRange", RequestNamespace="PageBox", ResponseNamespace="PageBox", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetKeyRange (string WebService_archive, string WebService_name, string keyRange)
        {
            // No value comes back, so a failure shows only as an exception from Invoke.
            this.Invoke("SetKeyRange", new object[3] { WebService_archive, WebService_name, keyRange });
        }
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.IAsyncResult BeginSetKeyRange (string WebService_archive, string WebService_name, string keyRange, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("SetKeyRange", new object[3] { WebService_archive, WebService_name, keyRange }, callback, asyncState);
        }
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void EndSetKeyRange (System.IAsyncResult asyncResult)
        {
            this.EndInvoke(asyncResult);
        }
        [
        System.Diagnostics.DebuggerStepThroughAttribute(),
        System.Web.Services.Protocols.SoapDocumentMethodAttribute("PageBox/GetKeyRange", RequestNamespace="PageBox", ResponseNamespace="PageBox", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetKeyRange (string WebService_archive, string WebService_name)
        {
            // Returns the key range text the service holds for this archive and name pair, cast
            // from the first reply element.
            object[] results = this.Invoke("GetKeyRange", new object[2] { WebService_archive, WebService_name });
            return ((string)(results[0]));
        }
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.IAsyncResult BeginGetKeyRange (string WebService_archive, string WebService_name, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("GetKeyRange", new object[2] { WebService_archive, WebService_name }, callback, asyncState);
        }
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public string EndGetKeyRange (System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        [
        System.Diagnostics.DebuggerStepThroughAttribute(),
        System.Web.Services.Protocols.SoapDocumentMethodAttribute("PageBox/RemoveKeyRange", RequestNamespace="PageBox", ResponseNamespace="PageBox", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool RemoveKeyRange (string WebService_archive, string WebService_name)
        {
            // The boolean reply is passed through unchanged; nothing here gives true or false a
            // further meaning.
            object[] results = this.Invoke("RemoveKeyRange", new object[2] { WebService_archive, WebService_name });
            return ((bool)(results[0]));
        }
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.IAsyncResult BeginRemoveKeyRange (string WebService_archive, string WebService_name, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("RemoveKeyRange", new object[2] { WebService_archive, WebService_name }, callback, asyncState);
        }
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public bool EndRemoveKeyRange (System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
    }

    /// <summary>
    /// Holds one reply entry: an instance address and its key range text. SmartProxy skips any
    /// entry whose keyRange is null.
    /// </summary>
    public class Candidate {
        public string url;
        public string keyRange;
    }
}
