/*
 * Calls a remote SOAP service in the PageBox namespace and routes notifications to callbacks
 * registered per session. ActiveProxy wraps four remote operations, each as a blocking call plus a
 * Begin/End pair for asynchronous use, and Candidate holds the url and keyRange of each element
 * returned by GetCandidate. CallbackCoordinator keeps one static table of subscriptions nested by
 * session, then source, then subscriber ID. Subscribe adds or replaces an entry, and Notify passes
 * a request to every callback stored under one session and source, collecting their replies. Both
 * methods take the same lock, so they never touch the shared table at the same time.
 */
namespace PageBoxGrid {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.Web.Services.Description;
    using System.Web.Services;
    
    
    /// <summary>
    /// The binding name and namespace set the SOAP namespace that every message sent through this
    /// proxy uses.
    /// </summary>
    [System.Web.Services.WebServiceBindingAttribute(Name="ActiveNamingSoap", Namespace="PageBox")]
    public class ActiveProxy : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public ActiveProxy(string url) {
            // Every Invoke and BeginInvoke below posts to this URL, so it must be set before any
            // call.
            this.Url = url;
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("PageBox/GetCandidate", RequestNamespace="PageBox", ResponseNamespace="PageBox", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("Candidate", IsNullable=true)]
        public Candidate[] GetCandidate(string repository_URL, string WebService_archive, string WebService_name) {
            // Invoke serializes the arguments in this order as a wrapped literal request and
            // blocks until the reply arrives. Element 0 of the results holds the operation's
            // return value, and a SOAP fault is thrown as an exception instead of being returned.
            object[] results = this.Invoke("GetCandidate", new object[] {
                        repository_URL,
                        WebService_archive,
                        WebService_name});
            return ((Candidate[])(results[0]));
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.IAsyncResult BeginGetCandidate(string repository_URL, string WebService_archive, string WebService_name, System.AsyncCallback callback, object asyncState) {
            // Returns at once; the caller passes the returned IAsyncResult to EndGetCandidate to
            // get the array, and callback runs when the reply arrives.
            return this.BeginInvoke("GetCandidate", new object[] {
                        repository_URL,
                        WebService_archive,
                        WebService_name}, callback, asyncState);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public Candidate[] EndGetCandidate(System.IAsyncResult asyncResult) {
            // EndInvoke waits for the call to finish and throws any error the call met, so
            // failures surface here and not in BeginGetCandidate.
            object[] results = this.EndInvoke(asyncResult);
            return ((Candidate[])(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("PageBox/SetKeyRange", RequestNamespace="PageBox", ResponseNamespace="PageBox", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetKeyRange(string WebService_archive, string WebService_name, string keyRange) {
            // The operation returns nothing, so the result array from Invoke is ignored.
            this.Invoke("SetKeyRange", new object[] {
                        WebService_archive,
                        WebService_name,
                        keyRange});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.IAsyncResult BeginSetKeyRange(string WebService_archive, string WebService_name, string keyRange, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SetKeyRange", new object[] {
                        WebService_archive,
                        WebService_name,
                        keyRange}, callback, asyncState);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void EndSetKeyRange(System.IAsyncResult asyncResult) {
            // Must still be called to finish the call and to see any fault it raised.
            this.EndInvoke(asyncResult);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("PageBox/GetKeyRange", RequestNamespace="PageBox", ResponseNamespace="PageBox", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetKeyRange(string WebService_archive, string WebService_name) {
            object[] results = this.Invoke("GetKeyRange", new object[] {
                        WebService_archive,
                        WebService_name});
            // The reply's only value is cast to string, so a missing value comes back as null.
            return ((string)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.IAsyncResult BeginGetKeyRange(string WebService_archive, string WebService_name, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetKeyRange", new object[] {
                        WebService_archive,
                        WebService_name}, callback, asyncState);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public string EndGetKeyRange(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("PageBox/RemoveKeyRange", RequestNamespace="PageBox", ResponseNamespace="PageBox", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool RemoveKeyRange(string WebService_archive, string WebService_name) {
            object[] results = this.Invoke("RemoveKeyRange", new object[] {
                        WebService_archive,
                        WebService_name});
            // Unboxes the reply value, so it must arrive as a bool.
            return ((bool)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.IAsyncResult BeginRemoveKeyRange(string WebService_archive, string WebService_name, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RemoveKeyRange", new object[] {
                        WebService_archive,
                        WebService_name}, callback, asyncState);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public bool EndRemoveKeyRange(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
    }

    /// <summary>
    /// XmlSerializer fills these public fields from the child elements url and keyRange of each
    /// Candidate element.
    /// </summary>
    public class Candidate {
        public string url;
        public string keyRange;
    }
    
    public class CallbackCoordinator {
        /// <summary>
        /// Maps sessionID to a table that maps sourceID to a table of subscriber ID to Callback. It
        /// is read and changed only while holding the lock on the CallbackCoordinator type.
        /// </summary>
        private static System.Collections.Hashtable sessionEvents = new System.Collections.Hashtable();

        public static void Subscribe(string sourceID, string sessionID, string ID, Callback cb) {
            lock(typeof(CallbackCoordinator)) {
                // These flags record which tables are new, so they are linked into their parents
                // only after the callback has been stored.
                bool addedToPrimary = false;
                bool addedToSecondary = false;
                System.Collections.Hashtable sessH;
                if (!sessionEvents.Contains(sessionID)) {
                    sessH = new System.Collections.Hashtable();
                    addedToPrimary = true;
                }
                else {
                    sessH = (System.Collections.Hashtable)sessionEvents[sessionID];
                }
                System.Collections.Hashtable sourceH;
                if (!sessH.Contains(sourceID)) {
                    sourceH = new System.Collections.Hashtable();
                    addedToSecondary = true;
                }
                else {
                    sourceH = (System.Collections.Hashtable)sessH[sourceID];
                }
                // A repeated ID replaces the earlier callback. Subscribing ID "a" twice for the
                // same session and source leaves only the second callback, so each ID has one
                // callback per session and source.
                if (!sourceH.Contains(ID)) {
                    sourceH.Add(ID, cb);
                }
                else {
                    sourceH[ID] = cb;
                }
                // The inner table is linked before the outer one, so a new session table already
                // holds its source table when it becomes visible.
                if (addedToSecondary) {
                    sessH.Add(sourceID, sourceH);
                }
                if (addedToPrimary) {
                    sessionEvents.Add(sessionID, sessH);
                }
            }
        }

        /// <summary>
        /// Returns true when nothing is subscribed. It returns false if any callback returns false
        /// or throws. resp may be null, in which case replies are dropped.
        /// </summary>
        public static bool Notify(string sourceID, string sessionID, object req,
            ref System.Collections.Hashtable resp, System.Web.HttpRequest request) {

            lock(typeof(CallbackCoordinator)) {
                
                // A session or source with no subscriptions counts as success, and resp is left
                // unchanged.
                if (!sessionEvents.Contains(sessionID)) 
					return true;

                System.Collections.Hashtable sessH = (System.Collections.Hashtable)sessionEvents[sessionID];
                if (!sessH.Contains(sourceID)) 
					return true;

                System.Collections.Hashtable sourceH = (System.Collections.Hashtable)sessH[sourceID];

                // The callbacks run while the lock is held, so other threads calling Subscribe or
                // Notify wait until every callback has returned.
                System.Collections.IDictionaryEnumerator subEnum = sourceH.GetEnumerator();
                bool retValue = true;

                while (subEnum.MoveNext()) {
                    Callback cb = (Callback)subEnum.Value;
                    try {
                        // subResp is reset for each callback, so one subscriber's reply is never
                        // stored under another subscriber's ID.
                        object subResp = null;
                        if (!cb.Notify(sourceID, req, ref subResp, request)) 
							retValue = false;
                        // Replies are stored under the subscriber ID. If subscriber "a" returns
                        // "ok" and "b" returns null, resp gains only the entry "a" = "ok".
                        if (subResp != null && resp != null) 
                            resp[subEnum.Key] = subResp;
                    }
					catch (Exception ex) {
                        // The exception is stored under the subscriber's ID in place of a reply,
                        // and the loop goes on, so one failing callback does not stop the others.
                        if (resp != null) 
							resp[subEnum.Key] = ex;
                        retValue = false;
                    }
                }
                return retValue;
            }
        }    
  }
}
