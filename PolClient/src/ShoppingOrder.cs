/*
 * SOAP client for an ordering service in the "Polaris" namespace: CheckAccount validates an
 * account, and Order places a list of OrderRow lines. Each operation has a blocking call and a
 * Begin/End pair, and element 0 of each reply is cast to bool. ShoppingBasket creates it with a
 * URL chosen by SmartProxy, calls CheckAccount in Prepare and calls Order in Commit.
 */
using System.Diagnostics;
using System.Xml.Serialization;
using System;
using System.Web.Services.Protocols;
using System.Web.Services;
namespace PolClient {
    [
    System.Web.Services.WebServiceBindingAttribute(Name="ShoppingOrderSoap", Namespace="Polaris")]
    public class ShoppingOrder : System.Web.Services.Protocols.SoapHttpClientProtocol {
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public ShoppingOrder(string url) {
            // The address is supplied per instance because the target instance is chosen at run
            // time.
            this.Url = url;
        }

        [
        System.Diagnostics.DebuggerStepThroughAttribute(),
        System.Web.Services.Protocols.SoapDocumentMethodAttribute("Polaris/CheckAccount", RequestNamespace="Polaris", ResponseNamespace="Polaris", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool CheckAccount(string accountID) {
            // Sends the account text as the single child of a wrapped CheckAccount request
            // element.
            object[] results = this.Invoke("CheckAccount", new object[] {
                        accountID});
            return ((bool)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.IAsyncResult BeginCheckAccount(string accountID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CheckAccount", new object[] {
                        accountID}, callback, asyncState);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public bool EndCheckAccount(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }

        [
        System.Diagnostics.DebuggerStepThroughAttribute(),
        System.Web.Services.Protocols.SoapDocumentMethodAttribute("Polaris/Order", RequestNamespace="Polaris", ResponseNamespace="Polaris", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool Order(string accountID, [System.Xml.Serialization.XmlArrayItemAttribute("OrderRow", IsNullable=true)] OrderRow[] lines) {
            // Each line goes out as an "OrderRow" array item; the attribute allows null entries.
            object[] results = this.Invoke("Order", new object[] {
                        accountID,
                        lines});
            // The returned flag is handed back to the caller as is.
            return ((bool)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.IAsyncResult BeginOrder(string accountID, OrderRow[] lines, System.AsyncCallback callback, object asyncState) {
            // Starts the same request and returns at once; EndOrder then yields the flag or
            // rethrows a fault.
            return this.BeginInvoke("Order", new object[] {
                        accountID,
                        lines}, callback, asyncState);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public bool EndOrder(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
    }

    /// <summary>
    /// Wire form of one order line; its public fields let XmlSerializer write them as elements.
    /// </summary>
    public class OrderRow {
        public string article;

        public int price;

        public int qty;
    }
}
