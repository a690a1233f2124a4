/*
 * Runs two-phase commit over transactions registered per session and source ID. Subscribe files a
 * Transaction under its session, source and ID. Commit calls Prepare on the live subscriptions and
 * calls Commit on them only if every Prepare succeeds, while Rollback calls Rollback on all of
 * them. Results or exceptions are stored in resp under the subscription ID.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Collections;

namespace PageBoxGrid
{
	/// <summary>
	/// dt is the deadline set after a successful prepare. MinValue means never prepared, and a
	/// timeout of 0 means no deadline at all.
	/// </summary>
	internal class TranSub {
		public int timeout;
		public Transaction trans;
		public DateTime dt=DateTime.MinValue;

		public TranSub(Transaction trans, int timeout) {
			this.trans=trans;
			this.timeout=timeout;
		}
	}

	public class TransactionCoordinator
	{
		static private Hashtable sessionTrans=new Hashtable();

		static public void Subscribe(string sourceID, string sessionID, string ID, Transaction trans, int timeout) {
			lock(typeof(TransactionCoordinator)) {
				Hashtable h;
				bool localChanged=false;
				bool globalChanged=false;
				if(!sessionTrans.Contains(sessionID)) {
					h =new Hashtable();
					globalChanged=true;
				} else
					h=(Hashtable) sessionTrans[sessionID];
				Hashtable k;
				if(!h.Contains(sourceID)) {
					k=new Hashtable();
					localChanged=true;
				} else
					k=(Hashtable) h[sourceID];
				TranSub t=new TranSub(trans, timeout);
				// Subscribing an existing ID replaces it with a fresh TranSub, which clears its
				// deadline.
				if(!k.Contains(ID))
					k.Add(ID, t);
				else
					k[ID]=t;
				if(localChanged)
					h.Add(sourceID, k);
				if(globalChanged)
					sessionTrans.Add(sessionID, h);
			}
		}

		static public bool Commit(string sourceID, string sessionID, object req, ref Hashtable resp, HttpRequest request) {
			lock(typeof(TransactionCoordinator)) {
				// No subscriptions for the session or source counts as success.
				if(!sessionTrans.Contains(sessionID))
					return true;
				Hashtable h=(Hashtable) sessionTrans[sessionID];
				if(!h.Contains(sourceID))
					return true;
				Hashtable k=(Hashtable) h[sourceID];
				IDictionaryEnumerator it=k.GetEnumerator();
				// First we call Prepare
				bool RetVal=true;
				DateTime now=DateTime.Now;
				while(it.MoveNext()) {
					TranSub t=(TranSub) it.Value;
					// Example: a subscription with timeout 30 prepared at T gets dt=T+30s. A
					// Commit at T+10 prepares it again and moves dt on, while a Commit at T+45
					// skips it in both phases.
					if(t.timeout==0 || t.dt==DateTime.MinValue || t.dt>now) {
						try {
							object o=null;
							if(!t.trans.Prepare(sourceID, req, ref o, request)) {
								RetVal=false;
								if(o!=null && resp!=null)
									resp[it.Key]=o;
								break;
							} 
						} catch(Exception e) {
							if(resp!=null)
								resp[it.Key]=e;
							RetVal=false;
							break;
						}
						if(t.timeout==0)
							continue;
						t.dt=DateTime.Now;
						t.dt=t.dt.AddSeconds(t.timeout);
					}
				}
				// The first Prepare that fails or throws ends the loop, and the commit phase is
				// not entered.
				if(!RetVal)
					return false;
				//Then we call Commit on those that were prepared
				it.Reset();
				while(it.MoveNext()) {
					TranSub t=(TranSub) it.Value;
					// now was taken before the prepare loop, so entries just prepared have dt
					// later than now and are committed. Only expired entries are skipped.
					if(t.timeout!=0 && t.dt<=now)
						continue;
					try {
						object o=null;
						if(!t.trans.Commit(sourceID, req, ref o, request)) {
							RetVal=false;
						}
						if(o!=null && resp!=null)
							resp[it.Key]=o;
					} catch(Exception e) {
						if(resp!=null)
							resp[it.Key]=e;
						RetVal=false;
					}
				}
				return RetVal;
			}
		}

		static public bool Rollback(string sourceID, string sessionID, object req, ref Hashtable resp, HttpRequest request) {
			lock(typeof(TransactionCoordinator)) {
				if(!sessionTrans.Contains(sessionID))
					return true;
				Hashtable h=(Hashtable) sessionTrans[sessionID];
				if(!h.Contains(sourceID))
					return true;
				Hashtable k=(Hashtable) h[sourceID];
				IDictionaryEnumerator it=k.GetEnumerator();
				// Call Rollback
				bool RetVal=true;
				// Rollback ignores deadlines and keeps going past failures. It returns false if
				// any one fails or throws.
				while(it.MoveNext()) {
					TranSub t=(TranSub) it.Value;
					try {
						object o=null;
						if(!t.trans.Rollback(sourceID, req, ref o, request))
							RetVal=false;
						if(o!=null && resp!=null)
							resp[it.Key]=o;
					} catch(Exception e) {
						if(resp!=null)
							resp[it.Key]=e;
						RetVal=false;
					}
				}
				return RetVal;
			}
		}
	}
}
