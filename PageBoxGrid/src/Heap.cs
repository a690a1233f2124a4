/*
 * Keeps objects per session and, within a session, per source ID in a two-level table guarded by a
 * lock on the type. Put creates the inner table for a new session, and Remove drops a session once
 * its last source is gone.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Collections;

namespace PageBoxGrid
{
	public class Heap
	{
		static Hashtable heap=new Hashtable();

		static public object Get(string sourceID, string sessionID) {
			lock(typeof(Heap)) {
				if(!heap.Contains(sessionID))
					return null;
				Hashtable h=(Hashtable) heap[sessionID];
				if(!h.Contains(sourceID))
					return null;
				// A stored null and a missing entry both come back as null.
				return h[sourceID];
			}
		}

		static public void Put(string sourceID, string sessionID, object toStore) {
			lock(typeof(Heap)) {
				Hashtable h;
				bool newSession=false;
				if(!heap.Contains(sessionID)) {
					h=new Hashtable();
					newSession=true;
				} else
					h=(Hashtable) heap[sessionID];
				if(!h.Contains(sourceID))
					h.Add(sourceID,toStore);
				else
					h[sourceID]=toStore;
				if(newSession)
					heap.Add(sessionID, h);
			}
		}

		static public void Remove(string sourceID, string sessionID) {
			lock(typeof(Heap)) {
				if(heap.Contains(sessionID)) {
					Hashtable h=(Hashtable) heap[sessionID];
					if(h.Contains(sourceID))
						h.Remove(sourceID);
					if(h.Count==0)
						heap.Remove(sessionID);
				}
			}
		}
	}
}
